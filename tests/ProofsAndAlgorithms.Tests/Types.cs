using JasperFx.Descriptors;

namespace ProofsAndAlgorithms.Tests;

/// <summary>Descriptors of scanned and declared types, for building models in the tests.</summary>
internal static class Types
{
    public static TypeDescriptor Scanned(string name, string label = null!) => new(name, "Shop." + name, "Shop") { Label = label };

    public static TypeDescriptor Declared(string name, string label = null!) => new(name, "Shop." + name, string.Empty) { Label = label };
}
