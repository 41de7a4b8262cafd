using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// A tag the model's events carry, by name, with the type of its value.
/// </summary>
public sealed record EventTagDescriptor(string Name, TypeDescriptor? Type)
{
    /// <summary>The type the tag's value wraps, when it wraps one.</summary>
    public TypeDescriptor? InnerType { get; init; }

    /// <summary>How strongly the tag is established.</summary>
    public EventModelProvenance? Provenance { get; init; }
}
