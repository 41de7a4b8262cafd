using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
///     A single tag filter term of a boundary query.
///
///     <para>
///     <see cref="Tag"/> is the tag's name, <see cref="Member"/> the
///     member the tag filter applies to, or <c>null</c> when there is
///     none, and <see cref="EventTypes"/> the event types the term
///     covers. A null event-types list is treated as empty.
///     </para>
/// </summary>
public sealed record BoundaryQueryTerm(
    string Tag,
    string? Member,
    IReadOnlyList<TypeDescriptor>? EventTypes)
{
    /// <summary>
    /// Null becomes empty, so an omitted list equals an explicit empty one.
    /// </summary>
    public IReadOnlyList<TypeDescriptor> EventTypes { get; init; } = EventTypes ?? Array.Empty<TypeDescriptor>();

    /// <summary>
    ///     Structural equality. Two terms are equal iff the tag and
    ///     member match and the event types match element-by-element.
    /// </summary>
    public bool Equals(BoundaryQueryTerm? other) =>
        other is not null
        && Tag == other.Tag
        && Member == other.Member
        && EventTypes.SequenceEqual(other.EventTypes);

    /// <summary>
    /// This mirrors Equals: tag, member, then each event type in order. Without it the record's
    /// generated equality would compare list references.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(Tag);
        hash.Add(Member);
        foreach (var type in EventTypes)
        {
            hash.Add(type);
        }

        return hash.ToHashCode();
    }
}

/// <summary>
///     Aggregate of every <see cref="BoundaryQueryTerm"/> of a
///     boundary query.
/// </summary>
public sealed record BoundaryQueryDescriptor(
    IReadOnlyList<BoundaryQueryTerm> Terms)
{
    /// <summary>
    ///     A singleton empty descriptor — convenience for callers
    ///     that need a non-null instance to express "no constraints"
    ///     without allocating.
    /// </summary>
    public static BoundaryQueryDescriptor Empty { get; } =
        new(Array.Empty<BoundaryQueryTerm>());

    /// <summary>
    /// True for Empty and for any descriptor built from a zero-length list.
    /// </summary>
    public bool IsEmpty => Terms.Count == 0;

    /// <summary>
    ///     Structural equality. Two descriptors are equal iff their
    ///     terms match element-by-element.
    /// </summary>
    public bool Equals(BoundaryQueryDescriptor? other) =>
        other is not null
        && Terms.SequenceEqual(other.Terms);

    /// <summary>
    /// Each term is hashed in list order through its own structural hash, matching the element-wise
    /// Equals.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        foreach (var term in Terms)
        {
            hash.Add(term);
        }

        return hash.ToHashCode();
    }
}
