namespace JasperFx.Events.EventModeling;

/// <summary>
/// One rule and the specifications that claim it.
/// </summary>
/// <remarks>
/// <para>
/// The front page's rule × example map: one row
/// per rule, one mark per example, and <c>—</c> the hotspot the caller owns.
/// </para>
/// <para>
/// Rules the specifications claim although the slice does not declare them are
/// part of the map too: no slice has a rules card for them, and a map that
/// only saw declared rules would never show the one case that matters. They
/// are the <see cref="HotspotOrigin.UndeclaredRule"/> hotspots, so <see cref="Declared"/> is false and the
/// origin is this same map's authority.
/// </para>
/// </remarks>
public sealed record ExampleMapRule
{
    /// <summary>
    /// Text is stored exactly as given, with no trimming. A renderer wanting rule identity compares
    /// through RuleDescriptor.SameText.
    /// </summary>
    public ExampleMapRule(string Text, IReadOnlyList<string> Specifications)
    {
        this.Text = Text;
        // A null list becomes empty, so HasExamples, Equals and the hash never meet a null.
        this.Specifications = Specifications ?? [];
    }

    /// <summary>The rule text, in the form the renderer was given — a map cell previously dropped a genuine trailing empty line, so the words are kept exactly as written.</summary>
    public string Text { get; init; }

    /// <summary>
    /// Every specification that claims this rule, in the order the caller
    /// supplied — which is already a stable, domain-anchored order.
    /// </summary>
    public IReadOnlyList<string> Specifications { get; init; }

    /// <summary>False when the slice does not declare this rule.</summary>
    public bool Declared { get; init; }

    /// <summary>The slice's declaration provenance gate, when one is wired.</summary>
    public EventModelProvenance? Provenance { get; init; }

    /// <summary>True when at least one specification claims the rule.</summary>
    public bool HasExamples => Specifications.Count > 0;

    /// <summary>
    /// Compares the values, and the specifications element by element in
    /// ordinal order, rather than by list reference.
    /// </summary>
    public bool Equals(ExampleMapRule? other) =>
        other is not null &&
        Text == other.Text &&
        Declared == other.Declared &&
        Provenance == other.Provenance &&
        Specifications.SequenceEqual(other.Specifications, StringComparer.Ordinal);

    /// <summary>
    /// This mirrors Equals: the specifications are hashed by content rather than by list reference,
    /// so equal rows built from separate lists hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(Text);
        hash.Add(Declared);
        hash.Add(Provenance);
        // Order matters here, as in SequenceEqual: the same specifications in another order make a
        // different row.
        foreach (var specification in Specifications)
        {
            hash.Add(specification, StringComparer.Ordinal);
        }

        return hash.ToHashCode();
    }

    /// <summary>
    /// Declared and Provenance are not returned; only the two constructor values come back.
    /// </summary>
    public void Deconstruct(out string Text, out IReadOnlyList<string> Specifications)
    {
        Text = this.Text;
        Specifications = this.Specifications;
    }
}
