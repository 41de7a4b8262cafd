namespace JasperFx.Events.EventModeling;

/// <summary>
/// The expectation side of a specification statement — what should come
/// of an exchange, values, or a boundary. Fields follow the kind that
/// carries them; the rest stay null or empty.
/// </summary>
public sealed record SpecificationOutcomeDescriptor(SpecificationOutcomeKind Kind)
{
    /// <summary>
    /// Every collection starts empty rather than null, and each init maps null back to empty. So
    /// the getters never return null, whether a factory passes null or the property is never set.
    /// </summary>
    private IReadOnlyDictionary<string, string> _values = SpecificationBody.NoValues;
    private IReadOnlyDictionary<string, string> _tags = SpecificationBody.NoValues;
    /// <summary>
    /// Array.Empty returns one shared instance per element type. Record equality compares these
    /// fields by reference, so outcomes left empty compare equal while ones given distinct
    /// equal-content collections do not.
    /// </summary>
    private IReadOnlyList<string> _ignoredMembers = Array.Empty<string>();
    private IReadOnlyList<IReadOnlyDictionary<string, string>> _rows = Array.Empty<IReadOnlyDictionary<string, string>>();
    private IReadOnlyList<string> _mentioned = Array.Empty<string>();
    private IReadOnlyList<string> _conflicting = Array.Empty<string>();
    private IReadOnlyList<string> _notConflicting = Array.Empty<string>();

    /// <summary>
    /// The event, read-model or message type the outcome names — null for
    /// the kinds that name none.
    /// </summary>
    public string? Subject { get; init; }

    /// <summary>
    /// The values, property name to value text; empty when the
    /// specification names none.
    /// </summary>
    public IReadOnlyDictionary<string, string> Values
    {
        get => _values;
        // The factories' optional null values arrive here and become the empty default.
        init => _values = value ?? SpecificationBody.NoValues;
    }

    /// <summary>
    /// The stream identity an event was emitted on, or null when the
    /// specification names none.
    /// </summary>
    public string? Stream { get; init; }

    /// <summary>
    /// The tags, name to value; empty when none were described.
    /// </summary>
    public IReadOnlyDictionary<string, string> Tags
    {
        get => _tags;
        init => _tags = value ?? SpecificationBody.NoValues;
    }

    /// <summary>
    /// Member names the specification ignored; empty when none were
    /// ignored.
    /// </summary>
    public IReadOnlyList<string> IgnoredMembers
    {
        get => _ignoredMembers;
        init => _ignoredMembers = value ?? Array.Empty<string>();
    }

    /// <summary>
    /// The read-model assertion's shape — for that kind only; null
    /// otherwise.
    /// </summary>
    public SpecificationReadModelShape? Shape { get; init; }

    /// <summary>
    /// How read-model rows are matched — for read-model outcomes only;
    /// null otherwise.
    /// </summary>
    public SpecificationMatchMode? Match { get; init; }

    /// <summary>
    /// A read-model assertion's rows; empty when the outcome carries none.
    /// </summary>
    public IReadOnlyList<IReadOnlyDictionary<string, string>> Rows
    {
        get => _rows;
        init => _rows = value ?? Array.Empty<IReadOnlyDictionary<string, string>>();
    }

    /// <summary>
    /// The message's identifier, when one is given; null otherwise.
    /// </summary>
    public string? Id { get; init; }

    /// <summary>
    /// Why the handler refused — Refusal only; null otherwise.
    /// </summary>
    public string? Reason { get; init; }

    /// <summary>
    /// What flavor of refusal — Refusal only; null otherwise.
    /// </summary>
    public SpecificationRefusalKind? RefusalKind { get; init; }

    /// <summary>
    /// Event types a refusal named; empty when none were named.
    /// </summary>
    public IReadOnlyList<string> Mentioned
    {
        get => _mentioned;
        init => _mentioned = value ?? Array.Empty<string>();
    }

    /// <summary>
    /// Whether a caused message was scheduled rather than sent now —
    /// MessageCaused only; otherwise false.
    /// </summary>
    public bool Scheduled { get; init; }

    /// <summary>
    /// The boundary query — for boundary expectations only; null
    /// otherwise.
    /// </summary>
    public string? Query { get; init; }

    /// <summary>
    /// Types a boundary expectation treats as conflicting; empty when
    /// none.
    /// </summary>
    public IReadOnlyList<string> Conflicting
    {
        get => _conflicting;
        init => _conflicting = value ?? Array.Empty<string>();
    }

    /// <summary>
    /// Types a boundary expectation treats as non-conflicting; empty when
    /// none.
    /// </summary>
    public IReadOnlyList<string> NotConflicting
    {
        get => _notConflicting;
        init => _notConflicting = value ?? Array.Empty<string>();
    }

    /// <summary>
    /// An event the body expected emitted.
    /// </summary>
    public static SpecificationOutcomeDescriptor EventEmitted(
        string @event, IReadOnlyDictionary<string, string>? values = null)
    {
        // Stream is not a parameter; set it with an initializer or with-expression. ToString then
        // appends " on " and the stream.
        return new SpecificationOutcomeDescriptor(SpecificationOutcomeKind.EventEmitted)
        {
            Subject = @event, Values = values
        };
    }

    /// <summary>
    /// A read model assertion with its shape and match mode.
    /// </summary>
    public static SpecificationOutcomeDescriptor ReadModel(
        string readModel, SpecificationReadModelShape shape, SpecificationMatchMode match,
        IReadOnlyDictionary<string, string>? values = null)
    {
        // Rows are not set here and stay empty. A Rows-shaped outcome for "Orders" in Subset mode
        // prints "Orders containing 0 rows" until Rows is supplied.
        return new SpecificationOutcomeDescriptor(SpecificationOutcomeKind.ReadModel)
        {
            Subject = readModel, Shape = shape, Match = match, Values = values
        };
    }

    /// <summary>
    /// A refusal and why, plus any event types it named (null when none).
    /// </summary>
    public static SpecificationOutcomeDescriptor Refusal(
        string reason, SpecificationRefusalKind kind = SpecificationRefusalKind.Refused,
        IReadOnlyList<string>? mentioned = null)
    {
        // Subject stays null for refusals. ToString shows only the reason, e.g. "refused: closed".
        return new SpecificationOutcomeDescriptor(SpecificationOutcomeKind.Refusal)
        {
            Reason = reason, RefusalKind = kind, Mentioned = mentioned
        };
    }

    /// <summary>
    /// A message the body expected its handler to send, scheduled when the
    /// body said so.
    /// </summary>
    public static SpecificationOutcomeDescriptor MessageCaused(
        string message, IReadOnlyDictionary<string, string>? values = null, bool scheduled = false)
    {
        // Scheduled false prints "sent", true prints "scheduled", after the subject and values.
        return new SpecificationOutcomeDescriptor(SpecificationOutcomeKind.MessageCaused)
        {
            Subject = message, Values = values, Scheduled = scheduled
        };
    }

    /// <summary>
    /// A statement of what a boundary query should treat as conflicting
    /// and non-conflicting.
    /// </summary>
    public static SpecificationOutcomeDescriptor BoundaryExpectation(
        string query, IReadOnlyList<string>? conflicting = null, IReadOnlyList<string>? notConflicting = null)
    {
        // Subject stays null. ToString shows only "boundary " and the query, never the conflicting
        // lists.
        return new SpecificationOutcomeDescriptor(SpecificationOutcomeKind.BoundaryExpectation)
        {
            Query = query, Conflicting = conflicting, NotConflicting = notConflicting
        };
    }

    /// <summary>
    /// An expectation that nothing is emitted.
    /// </summary>
    public static SpecificationOutcomeDescriptor NothingEmitted() =>
        new(SpecificationOutcomeKind.NothingEmitted);

    /// <inheritdoc />
    public override string ToString()
    {
        // A null Match counts as the enum's zero value, so it reads "exactly" unless that value is
        // Subset. A null Shape falls to the subject-and-values arm. An unlisted Kind prints its
        // enum name.
        return Kind switch
        {
            SpecificationOutcomeKind.EventEmitted =>
                Subject + SpecificationText.Values(Values) + (Stream is null ? "" : " on " + Stream),
            SpecificationOutcomeKind.ReadModel => Shape switch
            {
                SpecificationReadModelShape.Rows =>
                    $"{Subject} {(Match.GetValueOrDefault() == SpecificationMatchMode.Subset ? "containing" : "exactly")} {Rows.Count} rows",
                SpecificationReadModelShape.None => "no " + Subject,
                _ => Subject + SpecificationText.Values(Values)
            },
            SpecificationOutcomeKind.Refusal => "refused: " + Reason,
            SpecificationOutcomeKind.MessageCaused =>
                Subject + SpecificationText.Values(Values) + " " + (Scheduled ? "scheduled" : "sent"),
            SpecificationOutcomeKind.BoundaryExpectation => "boundary " + Query,
            SpecificationOutcomeKind.NothingEmitted => "nothing emitted",
            _ => Kind.ToString()
        };
    }
}

/// <summary>The shape of a read-model outcome.</summary>
public enum SpecificationReadModelShape
{
    /// <summary>One row, by its values.</summary>
    Single,

    /// <summary>Several rows.</summary>
    Rows,

    /// <summary>No row at all.</summary>
    None,
}

/// <summary>How a read-model outcome's rows are matched.</summary>
public enum SpecificationMatchMode
{
    /// <summary>The rows are exactly these.</summary>
    Exact,

    /// <summary>The rows contain these.</summary>
    Subset,
}

/// <summary>The flavour of a refusal.</summary>
public enum SpecificationRefusalKind
{
    Refused,
}
