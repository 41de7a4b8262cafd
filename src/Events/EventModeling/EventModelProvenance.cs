namespace JasperFx.Events.EventModeling;

/// <summary>
/// How strongly a claim in an event model is established — the ranking that lets two sources
/// disagreeing about an answer produce a resolution rather than a silent tie or a coin-flip.
/// </summary>
public enum EventModelProvenance
{
    /// <summary>
    /// Set by hand rather than established by any source that ran. This is the default value.
    /// </summary>
    Authored = 0,

    /// <summary>
    /// What the code recorded about itself, such as a slice's name or description read from the
    /// handler's markers. The lowest rank of an established value.
    /// </summary>
    Declared = 1,

    /// <summary>
    /// The slice a fixture declared at its scope, rather than left to a strategy to work out.
    /// Ranks above <see cref="Declared"/> and below <see cref="Derived"/>.
    /// </summary>
    Specified = 2,

    /// <summary>
    /// Inferred from the code's handlers and routes. Ranks above <see cref="Specified"/> and below
    /// <see cref="Observed"/>.
    /// </summary>
    Derived = 3,

    /// <summary>
    /// Recorded by running the system. The highest rank.
    /// </summary>
    Observed = 4,
}

/// <summary>
/// Comparisons over <see cref="EventModelProvenance"/>, kept out of the enum itself.
/// </summary>
public static class EventModelProvenanceRanking
{
    /// <summary>
    /// The rank of a provenance, where a higher rank is a more certain claim.
    /// </summary>
    /// <remarks>
    /// A value that is none of declared, specified, derived or observed ranks -1, below every
    /// established value.
    /// </remarks>
    public static int Rank(this EventModelProvenance provenance) => provenance switch
    {
        EventModelProvenance.Declared => 0,
        EventModelProvenance.Specified => 1,
        EventModelProvenance.Derived => 2,
        EventModelProvenance.Observed => 3,
        _ => -1,
    };

    /// <summary>
    /// Whether this provenance is a more certain claim than <paramref name="other"/> — which is
    /// what decides whether one source's answer replaces another's.
    /// </summary>
    public static bool Outranks(this EventModelProvenance provenance, EventModelProvenance other) =>
        provenance.Rank() > other.Rank();
}
