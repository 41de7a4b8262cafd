using System.Diagnostics.CodeAnalysis;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Designates, at assembly level, a holder type whose properties provide executable
/// specifications for discovery.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class SpecificationManifestAttribute : Attribute
{
    /// <summary>
    /// Both the parameter and the property are annotated, so trimming keeps the properties that
    /// discovery reads through reflection.
    /// </summary>
    public SpecificationManifestAttribute(
        [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties |
                                    DynamicallyAccessedMemberTypes.NonPublicProperties)]
        Type manifestType)
    {
        ManifestType = manifestType;
    }

    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties |
                                DynamicallyAccessedMemberTypes.NonPublicProperties)]
    public Type ManifestType { get; }
}
