using System.Text.Json.Serialization;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// One unknown in an Event Model: either a claim the sources disagree about,
/// or something the information-completeness check found missing.
/// </summary>
/// <remarks>
/// A descriptor is the data; a <c>Hotspot</c> is the orange sticky it becomes
/// when rendered. A hotspot is a negotiation, not an error, so
/// nothing here stops a model from saying anything.
/// </remarks>
public sealed record HotspotDescriptor(
    HotspotOrigin Origin,
    string Text,
    string? SpecificationIdentity = null)
{
    /// <summary>
    /// The nine-box role the conflicting claims were about — the card the
    /// hotspot sits on. Absent when the origin names no single role.
    /// </summary>
    public EventModelRole? Role { get; init; }

    /// <summary>The claim that was kept. Absent for conflicts the model cannot have.</summary>
    public EventModelClaim? WinningClaim { get; init; }

    /// <summary>The claim a newer or unknown source lost to the one above.</summary>
    public EventModelClaim? LosingClaim { get; init; }

    /// <summary>
    /// The service a <see cref="HotspotOrigin.ModelCollapse"/> hotspot is
    /// about: one service hosts these Event Models, and the service-level
    /// boundary could not be told apart from seam analysis.
    /// </summary>
    public string? ServiceName { get; init; }

    /// <summary>
    /// The model names a <see cref="HotspotOrigin.ModelCollapse"/> hotspot
    /// collapsed into one.
    /// </summary>
    public IReadOnlyList<string> CollapsedModelNames { get; init; } = [];

    /// <summary>
    /// The slice a <see cref="HotspotOrigin.IncompleteInformation"/> hotspot
    /// is about. Absent for the conflict origins this factory also serves.
    /// </summary>
    public string? SliceName { get; init; }

    /// <summary>
    /// The field an <see cref="HotspotOrigin.IncompleteInformation"/> hotspot
    /// is about, written in the test's vocabulary — <c>Payment.Currency</c> —
    /// and absent for the slice-wide omissions.
    /// </summary>
    public string? Field { get; init; }

    /// <summary>
    /// The business rule a <see cref="HotspotOrigin.UndeclaredRule"/>,
    /// <see cref="HotspotOrigin.DuplicateRule"/> or
    /// <see cref="HotspotOrigin.UnclaimedRule"/> hotspot is about, written
    /// out once rather than read back out of the text.
    /// </summary>
    public string? Rule { get; init; }

    /// <summary>
    /// True when this <see cref="HotspotOrigin.Prose"/> hotspot came from a
    /// question marker — <c>how(?)</c> — rather than an unknown mentioned in
    /// prose. Lets a tool tell the two apart without parsing the text, and
    /// lets a reconciler keep a question and an ordinary unknown that happen
    /// to say the same thing on the same wall.
    /// </summary>
    public bool IsQuestion { get; init; }

    /// <summary>
    /// A question the hotspot cluster asks openly, with nothing to choose
    /// between. Rendered as a red sticky.
    /// </summary>
    public static HotspotDescriptor Question(string text) =>
        new(HotspotOrigin.Prose, text) { IsQuestion = true };

    /// <summary>
    /// A slice's <c>Rule</c> declarations and the specifications' examples do
    /// not agree on the set of rules — the model-level equivalent of a
    /// discriminator defined only on one side of a test contract.
    /// </summary>
    public static HotspotDescriptor UndeclaredRule(
        string rule,
        string? specificationIdentity = null) =>
        new(
            HotspotOrigin.UndeclaredRule,
            $"A specification claims the rule '{rule}', which the slice does not declare. Declare it with Rule(\"{rule}\"), or correct the claim",
            specificationIdentity) { Rule = rule };

    /// <summary>
    /// A slice's <c>Rule</c> declarations and the specifications' examples do
    /// not agree on the set of rules — the declared direction: the rule has no
    /// example. <i>No example</i> is not <i>incomplete</i>: a rule with no
    /// example claims no covering.
    /// </summary>
    public static HotspotDescriptor UnclaimedRule(string rule) =>
        new(
            HotspotOrigin.UnclaimedRule,
            "The rule '" + rule + "' has no example: no specification claims it") { Rule = rule };

    /// <summary>
    /// A hint the seams imply, never fact. A place
    /// itself states evidence only; the shape's clause that reads it as the
    /// named role settles the rest, and says who that is — so the
    /// hint stands where the clause fails exactly as it stands where the
    /// clause holds. An inference makes no claim at all, so the hint
    /// stands for any thing of its kind: the resolution is the concrete
    /// "<c>InferredArtifactType</c>"/"<c>InferredPurpose</c>" reading.
    /// </summary>
    public static HotspotDescriptor InferredHint(
        InferredHintDescriptor hint,
        string text)
    {
        // Only the hint's role is read, so a null hint has to fail here, naming the parameter. The
        // text is not checked.
        ArgumentNullException.ThrowIfNull(hint);
        // Only the role carries over. The hint's value and type are not kept on the descriptor, so
        // the caller's text has to say them.
        return new(HotspotOrigin.InferredHint, text) { Role = hint.Role };
    }

    /// <summary>
    /// A specification refuses with a reason the slice does not declare —
    /// the outcome-set equivalent of a discriminator. Declared role:
    /// <see cref="EventModelRole.RejectionReasons"/>.
    /// </summary>
    public static HotspotDescriptor UndeclaredRejection(
        string reason,
        string? specificationIdentity = null) =>
        new(HotspotOrigin.UndeclaredRejection,
            $"A specification refuses with '{reason}', which the slice does not declare. Declare it with Refuses(\"{reason}\")",
            specificationIdentity) { Role = EventModelRole.RejectionReasons };

    /// <summary>
    /// A place has no slice-level fact the seams determine, and the source has
    /// nowhere to say it. This is missing <i>information</i>, not an
    /// <i>unknown</i>: the model is complete enough to draw, the officials see
    /// it laid out in the session.
    /// </summary>
    public static HotspotDescriptor IncompleteInformation(
        string sliceName,
        string typeName,
        string fieldName,
        string text) =>
        new(HotspotOrigin.IncompleteInformation, text)
        {
            Role = EventModelRole.Fields,
            SliceName = sliceName,
            Field = typeName + "." + fieldName
        };

    /// <summary>
    /// A Gherkin file's own frontmatter asks not to be rendered yet
    /// (<c>Status: proposed</c>). The specification
    /// rides along with its carrier; the <i>status</i> card names the carrier
    /// too, so the officials see at a glance that this agreement was not
    /// reached — orange, negotiated — rather than red.
    /// </summary>
    public static HotspotDescriptor PendingSpecification(string specificationIdentity) =>
        new(HotspotOrigin.PendingSpecification, specificationIdentity, specificationIdentity);

    /// <summary>
    /// A file answered neither way: the resolver could not be reached at all,
    /// so no answer means nothing about this agreement's status.
    /// </summary>
    public static HotspotDescriptor UnresolvedSpecification(string specificationIdentity, string reason) =>
        new(HotspotOrigin.UnresolvedSpecification,
            "Specification '" + specificationIdentity + "' " + reason, specificationIdentity);

    /// <summary>
    /// A pattern forbids a role the slice filled in anyway — state in a
    /// query, for the instance the pattern names. The
    /// resolution names what was filled and what the pattern allows, which is
    /// already on the slice — it never names a file, because a file is a
    /// projection and the slice is authoritative.
    /// </summary>
    public static HotspotDescriptor PatternViolation(SlicePattern pattern, EventModelRole role, string value) =>
        new(HotspotOrigin.PatternViolation,
            $"{role}: a {pattern} slice changes no state, but this one claims {value}")
        { Role = role };

    /// <summary>A hotspot written in prose in the session.</summary>
    public static HotspotDescriptor Prose(string text) =>
        new(HotspotOrigin.Prose, text);

    /// <summary>
    /// An event-modelling role's sources disagree and the model kept one.
    /// Text is in the officials' vocabulary, never a file section.
    /// </summary>
    public static HotspotDescriptor SourceDisagreement(
        EventModelRole role,
        EventModelClaim winner,
        EventModelClaim loser) =>
        new(HotspotOrigin.SourceDisagreement, TextFor(role, winner, loser), null)
        {
            Role = role,
            WinningClaim = winner,
            LosingClaim = loser
        };

    /// <summary>
    /// Picks the wording by what tells the two claims apart: first the claimant, then the winner's
    /// source, and last the provenance.
    /// </summary>
    private static string TextFor(EventModelRole role, EventModelClaim winner, EventModelClaim loser)
    {
        // Different claimants are named side by side, e.g. "Role: A claims X; B claims Y". Which
        // one won is not marked.
        if (winner.Claimant != loser.Claimant)
        {
            return $"{role}: {winner.Claimant} claims {winner.Value}; {loser.Claimant} claims {loser.Value}";
        }

        // Same claimant, so the disagreement is within one party. Only the winner's source is
        // read; the loser's is never consulted.
        if (winner.Source != null)
        {
            return $"{role}: {winner.Source} contradicts itself — kept {winner.Value}, dropped {loser.Value}";
        }

        // Neither the claimant nor a source separates them, so the winner's provenance names the
        // kind of source.
        return $"{role}: two {winner.Provenance} sources disagree — kept {winner.Value}, dropped {loser.Value}";
    }

    /// <summary>
    /// A slice the model derived while reading its own source — an Event
    /// Model file that restates a slice carries its name in the file, so the
    /// merge folds it by identity and spares it a card of its own, which
    /// stranded its specifications and rules beside the one the seams had
    /// drawn. Kept; if the seams drew one where the file drew none, the reverse
    /// has to stop making two as well.
    /// </summary>
    public static HotspotDescriptor SliceCollision(
        string sliceName,
        EventModelClaim kept,
        EventModelClaim dropped)
    {
        // A null source still needs a subject for the sentence.
        var attribution = kept.Source == null ? "One source" : kept.Source;

        // The role is always HandlerType, because the two slices differ by handler. No
        // specification identity is set.
        return new(
            HotspotOrigin.SliceCollision,
            $"{attribution} describes two slices named '{sliceName}' with different handlers — kept {kept.Value}, " +
            $"not folded: {dropped.Value}. Give each its own name, e.g. by declaring its Domain.",
            null)
        {
            Role = EventModelRole.HandlerType,
            WinningClaim = kept,
            LosingClaim = dropped
        };
    }

    /// <summary>
    /// The sources label one type two ways and the model kept one. The claims carry the quoted
    /// labels.
    /// </summary>
    public static HotspotDescriptor LabelDisagreement(
        string typeName,
        EventModelClaim winner,
        EventModelClaim loser) =>
        new(
            HotspotOrigin.LabelDisagreement,
            $"{typeName} is labelled {winner.Value} and {loser.Value} — kept {winner.Value}, dropped {loser.Value}. " +
            "Give it one [EventModelLabel].",
            null)
        {
            WinningClaim = winner,
            LosingClaim = loser
        };

    /// <summary>
    /// One service hosts several Event Models and the merge collapsed them
    /// into one: no fact places the seam between them, so producer/consumer
    /// and versioning cannot be read back out of the model. The text
    /// names the note that would make them apart; the resolution
    /// arrives with the affordance.
    /// </summary>
    public static HotspotDescriptor ModelCollapse(string serviceName, IEnumerable<string> modelNames)
    {
        // A list the caller passes is kept as is, not copied, so it must not change afterwards:
        // equality and hashing read it element by element. Any other sequence is enumerated once,
        // so the text and the property hold the same names. An empty set leaves the text ending in
        // ": ".
        IReadOnlyList<string> names = modelNames as IReadOnlyList<string> ?? modelNames.ToList();
        return new(
            HotspotOrigin.ModelCollapse,
            serviceName + " hosts several Event Models and they were collapsed into one: " +
            string.Join(", ", names),
            null)
        {
            ServiceName = serviceName,
            CollapsedModelNames = names
        };
    }

    /// <summary>
    /// Compares every value, and the collapsed model names element by element
    /// in ordinal order, rather than by list reference.
    /// </summary>
    public bool Equals(HotspotDescriptor? other) =>
        other is not null &&
        Origin == other.Origin &&
        Text == other.Text &&
        SpecificationIdentity == other.SpecificationIdentity &&
        Role == other.Role &&
        WinningClaim == other.WinningClaim &&
        LosingClaim == other.LosingClaim &&
        ServiceName == other.ServiceName &&
        SliceName == other.SliceName &&
        Field == other.Field &&
        Rule == other.Rule &&
        IsQuestion == other.IsQuestion &&
        CollapsedModelNames.SequenceEqual(other.CollapsedModelNames, StringComparer.Ordinal);

    /// <summary>
    /// This must agree with the custom Equals. The record's own hash would take the list by
    /// reference, so two equal descriptors with separate lists would hash apart.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        // Each value added here matches one comparison in Equals. A new property belongs in both
        // places.
        hash.Add(Origin);
        hash.Add(Text);
        hash.Add(SpecificationIdentity);
        hash.Add(Role);
        hash.Add(WinningClaim);
        hash.Add(LosingClaim);
        hash.Add(ServiceName);
        hash.Add(SliceName);
        hash.Add(Field);
        hash.Add(Rule);
        hash.Add(IsQuestion);
        // Names are added in order with the ordinal comparer, matching SequenceEqual: ["a","b"]
        // and ["b","a"] are neither equal nor, in general, hashed alike.
        foreach (var name in CollapsedModelNames)
        {
            hash.Add(name, StringComparer.Ordinal);
        }

        return hash.ToHashCode();
    }
}

/// <summary>Where a <see cref="HotspotDescriptor"/> came from.</summary>
public enum HotspotOrigin
{
    Prose,
    UndeclaredRule,
    DuplicateRule,
    UnclaimedRule,
    InferredHint,
    UndeclaredRejection,
    IncompleteInformation,
    PendingSpecification,
    UnresolvedSpecification,
    PatternViolation,
    SourceDisagreement,
    SliceCollision,
    ModelCollapse,
    LabelDisagreement,
}
