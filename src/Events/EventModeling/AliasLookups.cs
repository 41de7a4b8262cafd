/*
 * Matches an event-model title against type, field or member labels and reports the outcome. Each
 * record holds the title, how it resolved and the candidates it hit. A Label or Name resolution
 * selects the first candidate. Ambiguous and Unmatched select nothing and instead produce a
 * callout code and a message telling the user how to label the item. The three records share this
 * logic and differ only in what a candidate is and in the message wording.
 */
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// A type selected by a title, paired with how the title resolved.
/// </summary>
public sealed record EventModelTypeMatch(
    string Title,
    EventModelTitleResolution Resolution,
    IReadOnlyList<TypeDescriptor> Candidates)
{
    /// <summary>The selected type, or null when the title did not select one.</summary>
    public TypeDescriptor? Type => IsResolved ? Candidates[0] : null;

    /// <summary>
    /// Only Label and Name count as resolved, and any other resolution leaves Type null. A resolved
    /// match needs at least one candidate, because Type reads Candidates[0].
    /// </summary>
    public bool IsResolved => Resolution is EventModelTitleResolution.Label or EventModelTitleResolution.Name;

    /// <summary>
    /// The field and member records return these same two codes, so the code alone does not say
    /// which kind of item failed to match.
    /// </summary>
    public string? CalloutCode => Resolution switch
    {
        EventModelTitleResolution.Ambiguous => "title-label-ambiguous",
        EventModelTitleResolution.Unmatched => "title-matches-no-label",
        _ => null
    };

    /// <summary>
    /// Candidates are listed by FullName, so types with the same short name in different namespaces
    /// stay distinct in the message.
    /// </summary>
    public string? Callout => Resolution switch
    {
        EventModelTitleResolution.Ambiguous => EventModelLabels.Quoted(Title) + " is the label of " +
            EventModelLabelLookup.Join(Candidates.Select(x => x.FullName)) +
            ", so the import does not choose one and its name comes from the title. " +
            "Give each type its own label.",
        EventModelTitleResolution.Unmatched => $"No type is labelled {EventModelLabels.Quoted(Title)}, so its name comes from the title. " +
            $"If the type exists under another name, give it [EventModelLabel({EventModelLabels.Quoted(Title)})] and import again.",
        _ => null
    };
}

/// <summary>
/// Like EventModelTypeMatch, but the candidates are member names on the type named by Type rather
/// than type descriptors.
/// </summary>
public sealed record EventModelFieldMatch(
    string Type,
    string Title,
    EventModelTitleResolution Resolution,
    IReadOnlyList<string> Candidates)
{
    /// <summary>The selected field, or null when the title did not select one.</summary>
    public string? Member => IsResolved ? Candidates[0] : null;

    public bool IsResolved => Resolution is EventModelTitleResolution.Label or EventModelTitleResolution.Name;

    public string? CalloutCode => Resolution switch
    {
        EventModelTitleResolution.Ambiguous => "title-label-ambiguous",
        EventModelTitleResolution.Unmatched => "title-matches-no-label",
        _ => null
    };

    /// <summary>
    /// Each candidate is prefixed with the type name. For example, Type "Order" with candidates
    /// Total and Sum lists Order.Total and Order.Sum.
    /// </summary>
    public string? Callout => Resolution switch
    {
        EventModelTitleResolution.Ambiguous => EventModelLabels.Quoted(Title) + " is the label of " +
            EventModelLabelLookup.Join(Candidates.Select(x => Type + "." + x)) +
            ", so the import does not choose one and its name comes from the title. " +
            "Give each field its own label.",
        EventModelTitleResolution.Unmatched => $"No field of {Type} is labelled {EventModelLabels.Quoted(Title)}, so its name comes from the title. " +
            $"If the field exists under another name, give it [EventModelLabel({EventModelLabels.Quoted(Title)})] and import again.",
        _ => null
    };
}

/// <summary>
/// A member of a type, paired with how the title resolved.
/// </summary>
public sealed record EventModelMemberMatch(
    string Type,
    string Title,
    EventModelTitleResolution Resolution,
    IReadOnlyList<string> Candidates)
{
    /// <summary>
    /// The selected member, or null when the title did not select one.
    /// </summary>
    public string? Member => IsResolved ? Candidates[0] : null;

    public bool IsResolved => Resolution is EventModelTitleResolution.Label or EventModelTitleResolution.Name;

    public string? CalloutCode => Resolution switch
    {
        EventModelTitleResolution.Ambiguous => "title-label-ambiguous",
        EventModelTitleResolution.Unmatched => "title-matches-no-label",
        _ => null
    };

    /// <summary>
    /// Differs from the field callout only in wording: here the title supplies a value rather than
    /// a name.
    /// </summary>
    public string? Callout => Resolution switch
    {
        EventModelTitleResolution.Ambiguous => EventModelLabels.Quoted(Title) + " is the label of " +
            EventModelLabelLookup.Join(Candidates.Select(x => Type + "." + x)) +
            ", so the import does not choose one and the value comes from the title. " +
            "Give each member its own label.",
        EventModelTitleResolution.Unmatched => $"No member of {Type} is labelled {EventModelLabels.Quoted(Title)}, so the value comes from the title. " +
            $"If the member exists under another name, give it [EventModelLabel({EventModelLabels.Quoted(Title)})] and import again.",
        _ => null
    };
}
