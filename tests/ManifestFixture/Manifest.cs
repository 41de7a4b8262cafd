using JasperFx.Events.EventModeling;

// A specification assembly that names its manifest with an attribute matched by name alone.
[assembly: Bobcat.SpecificationManifest(typeof(ManifestFixture.Manifest))]

namespace Bobcat
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class SpecificationManifestAttribute(Type manifestType) : Attribute
    {
        public Type ManifestType { get; } = manifestType;
    }
}

namespace ManifestFixture
{
    internal static class Manifest
    {
        private static IReadOnlyList<SpecificationBindingDescriptor> All { get; } =
        [
            new("ManifestFixture:Orders.PlaceOrder") { SliceName = "Place order", Rule = "An order needs a line" }
        ];
    }
}
