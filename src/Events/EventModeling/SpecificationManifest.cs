using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.Loader;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Reads the generated specification manifest an assembly points to with
/// an assembly-level attribute. The manifest type carries the bindings in
/// a static All property, read by reflection. The attribute is recognized
/// either as SpecificationManifestAttribute or by the full name of the
/// Bobcat attribute, whose first constructor argument is the manifest type.
/// </summary>
public static class SpecificationManifest
{
    // Full name of the attribute matched by name rather than by type.
    private const string BobcatAttributeName = "Bobcat.SpecificationManifestAttribute";

    /// <summary>
    /// The specification bindings an assembly's manifest carries, read by
    /// reflection. Empty when the assembly carries no manifest, or when
    /// its All property is not a list of SpecificationBindingDescriptor.
    /// </summary>
    [RequiresUnreferencedCode("Reads the generated manifest type's static All property by reflection")]
    public static IReadOnlyList<SpecificationBindingDescriptor> In(Assembly assembly)
    {
        ArgumentNullException.ThrowIfNull(assembly);

        // The typed attribute wins, and the name match is consulted only when it is absent.
        // Matching attribute data by full name needs no reference to the Bobcat type. An attribute
        // without constructor arguments yields a null Value and is skipped. All is found whether
        // public or not, and read as a static, so it gets a null target.
        var manifest = (assembly.GetCustomAttribute<SpecificationManifestAttribute>()?.ManifestType
                        ?? assembly.GetCustomAttributesData()
                            .Where(x => x.AttributeType.FullName == BobcatAttributeName)
                            .Select(x => x.ConstructorArguments.FirstOrDefault().Value as Type)
                            .FirstOrDefault(x => x != null))
            ?.GetProperty("All", BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic)
            ?.GetValue(null);

        // A null value or a value of any other type gives an empty array, never null.
        return manifest as IReadOnlyList<SpecificationBindingDescriptor>
               ?? Array.Empty<SpecificationBindingDescriptor>();
    }

    /// <summary>
    /// Reads the manifest off a built specification assembly on disk. The
    /// assembly is loaded into the default context, with its dependencies
    /// resolved next to its path for the duration of the call.
    /// </summary>
    [RequiresUnreferencedCode("Loads an assembly from disk and reads its generated manifest by reflection")]
    public static IReadOnlyList<SpecificationBindingDescriptor> Load(string assemblyPath)
    {
        ArgumentException.ThrowIfNullOrEmpty(assemblyPath);

        // The existence check, the resolver and the error message all use this one absolute path.
        var path = Path.GetFullPath(assemblyPath);
        if (!File.Exists(path))
        {
            // This throws before the handler is attached, so there is nothing to undo.
            throw new FileNotFoundException("No specification assembly at '" + path + "'", path);
        }

        // Dependencies the default context can't find are resolved
        // relative to the specification assembly's own path.
        var resolver = new AssemblyDependencyResolver(path);
        Func<AssemblyLoadContext, AssemblyName, Assembly?> resolve = (context, name) =>
            resolver.ResolveAssemblyToPath(name) is { } resolved
                ? context.LoadFromAssemblyPath(resolved)
                : null;
        // Attached to the process-wide default context. The finally below detaches it so that no
        // call, even a failing one, leaves a resolver behind.
        AssemblyLoadContext.Default.Resolving += resolve;

        try
        {
            // An assembly of the same identity that is already loaded is
            // reused instead of being loaded a second time.
            var identity = AssemblyName.GetAssemblyName(path).FullName;
            // Compared on the full display name, so name, version, culture and public key token
            // must all match for reuse.
            var assembly = AssemblyLoadContext.Default.Assemblies
                .FirstOrDefault(x => x.FullName == identity)
                ?? AssemblyLoadContext.Default.LoadFromAssemblyPath(path);
            return In(assembly);
        }
        finally
        {
            AssemblyLoadContext.Default.Resolving -= resolve;
        }
    }
}
