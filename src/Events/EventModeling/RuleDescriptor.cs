namespace JasperFx.Events.EventModeling;

/// <summary>
/// A business rule, named once. The name is the same string the
/// specifications' examples claim — the same string every renderer compares.
/// </summary>
public sealed record RuleDescriptor
{
    /// <summary>
    /// Text is stored as given, and not trimmed or checked. A null or blank text is still accepted,
    /// and later normalizes to null.
    /// </summary>
    public RuleDescriptor(string Text)
    {
        this.Text = Text;
    }

    /// <summary>
    /// The rule text as the source gave it; comparisons of two rules go
    /// through <see cref="Normalize"/>.
    /// </summary>
    public string Text { get; init; }

    /// <summary>The source the attestation resolver ruled true.</summary>
    public EventModelProvenance? Provenance { get; init; } = null;

    /// <summary>
    /// <see cref="Normalize"/>d text, or <c>null</c> when there is none. The
    /// single equality every comparison of two rules runs — so
    /// "<c>\r\n</c>" and "<c>\n</c>" are the same rule, and a blank rule is
    /// no rule at all.
    /// </summary>
    public static string? Normalize(string text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim().Replace("\r\n", "\n");

    /// <summary>
    /// Whether two rule texts name the same rule.
    /// </summary>
    public static bool SameText(string first, string second)
    {
        // A blank first text never matches, even another blank: SameText("", " ") is false.
        // SameText(" Pay once ", "Pay once") is true, and case still counts.
        var normalized = Normalize(first);
        return normalized != null &&
               string.Equals(normalized, Normalize(second), StringComparison.Ordinal);
    }

    public override string ToString()
    {
        return Text;
    }

    public void Deconstruct(out string Text)
    {
        Text = this.Text;
    }
}
