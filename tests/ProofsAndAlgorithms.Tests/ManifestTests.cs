/*
 * Checks how a specification manifest is found: through the assembly-level attribute on this test
 * assembly, by loading a fixture assembly from disk, and by refusing a missing or empty path.
 */
using JasperFx.Events.EventModeling;

[assembly: SpecificationManifest(typeof(ProofsAndAlgorithms.Tests.TestManifest))]

namespace ProofsAndAlgorithms.Tests;

public static class TestManifest
{
    public static IReadOnlyList<SpecificationBindingDescriptor> All { get; } = [new("Tests:Orders.PayOrder") { SliceName = "Pay order" }];
}

public class ManifestTests
{
    [Fact]
    public void An_assembly_names_its_manifest_with_the_library_attribute()
    {
        // The same instance must come back, not an equal copy, so In returns the very list the
        // attribute names; the library's own assembly has no such attribute and yields an empty
        // list.
        Assert.Same(TestManifest.All, SpecificationManifest.In(typeof(ManifestTests).Assembly));
        Assert.Empty(SpecificationManifest.In(typeof(SpecificationManifest).Assembly));
    }

    [Fact]
    public void An_assembly_on_disk_names_its_manifest_with_an_attribute_matched_by_name()
    {
        // ManifestFixture.dll has to be copied next to the test binaries, since the path is built
        // from AppContext.BaseDirectory.
        var bindings = SpecificationManifest.Load(Path.Combine(AppContext.BaseDirectory, "ManifestFixture.dll"));

        var binding = Assert.Single(bindings);
        Assert.Equal(("ManifestFixture:Orders.PlaceOrder", "Place order", "An order needs a line"), (binding.Identity, binding.SliceName!, binding.Rule!));
    }

    [Fact]
    public void A_missing_assembly_is_refused_by_its_full_path()
    {
        var missing = Assert.Throws<FileNotFoundException>(() => SpecificationManifest.Load("no-such-specs.dll"));

        // The relative name is reported after being resolved against the current directory.
        Assert.Equal(Path.GetFullPath("no-such-specs.dll"), missing.FileName);
        Assert.Throws<ArgumentException>(() => SpecificationManifest.Load(""));
    }
}
