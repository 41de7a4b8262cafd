using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Metadata about an aggregate (or declared aggregate state) type, captured during discovery.
/// </summary>
public sealed record AggregateDescriptor(
    TypeDescriptor Type,
    AggregateKind Kind,
    IReadOnlyList<TypeDescriptor> AppliedEvents)
{
    /// <summary>
    /// The event types applied to this aggregate. Never <see langword="null"/>.
    /// </summary>
    public IReadOnlyList<TypeDescriptor> AppliedEvents { get; init; } =
        AppliedEvents ?? Array.Empty<TypeDescriptor>();

    /// <summary>
    /// For declared aggregates, the identity type (for example <c>Guid</c> or <c>string</c>) used
    /// for the aggregate's primary key. This is <see langword="null"/> for discovered aggregates,
    /// where the identity lives in <see cref="Type"/> itself.
    /// </summary>
    public TypeDescriptor? IdentityType { get; init; }

    /// <summary>
    /// When known, identifies whether this aggregate came from a static discovery scan or from
    /// attribute-declared input for a greenfield Event Model. May be <see langword="null"/> for
    /// synthetic aggregates constructed directly in tests or other callers.
    /// </summary>
    public EventModelProvenance? Provenance { get; init; }
}

/// <summary>What an <see cref="AggregateDescriptor"/> describes.</summary>
public enum AggregateKind
{
    /// <summary>An aggregate type.</summary>
    Aggregate,

    /// <summary>A declared aggregate state type.</summary>
    State,
}
