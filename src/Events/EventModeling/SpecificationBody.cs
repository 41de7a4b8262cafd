using System.Text.Json.Serialization;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// The body of an executable specification: the given events, context rows, optional act
/// and expected outcomes of one scenario.
///
/// It carries no I/O and no store instance; a harness translates it into store operations.
/// <c>Refuses</c> is derived from <c>Outcomes</c> and <c>IsEmpty</c> reports a body with
/// nothing in it; neither is serialized.
/// </summary>
public sealed record SpecificationBody
{
    /// <summary>
    /// Each list starts empty and the init accessors turn null into empty, so the getters never
    /// return null and Refuses and IsEmpty can read Count and call Any without null checks.
    /// </summary>
    private IReadOnlyList<GivenEventDescriptor> _givenEvents = [];
    private IReadOnlyList<ContextReadModelDescriptor> _context = [];
    private IReadOnlyList<SpecificationOutcomeDescriptor> _outcomes = [];

    public SpecificationStatus Status { get; init; }

    /// <summary>
    /// The business-rule text the scenario demonstrates (see <see cref="RuleDescriptor"/>).
    /// </summary>
    public string? Rule { get; init; }

    public string? Note { get; init; }

    /// <summary>
    /// Events that must already be on the store. Null is treated as an empty list.
    /// </summary>
    public IReadOnlyList<GivenEventDescriptor> GivenEvents
    {
        get => _givenEvents;
        // A null from the JSON serializer or from an initializer is stored as an empty list rather
        // than null.
        init => _givenEvents = value ?? [];
    }

    /// <summary>
    /// Read-model rows the act may consult. Null is treated as an empty list.
    /// </summary>
    public IReadOnlyList<ContextReadModelDescriptor> Context
    {
        get => _context;
        init => _context = value ?? [];
    }

    // --- optional, defaulted, never required ---

    public string? Clock { get; init; }

    public string? Tenant { get; init; }

    public string? Actor { get; init; }

    /// <summary>
    /// The act of the scenario, or null when there is none.
    /// </summary>
    public SpecificationActDescriptor? Act { get; init; }

    public IReadOnlyList<SpecificationOutcomeDescriptor> Outcomes
    {
        get => _outcomes;
        // Refuses depends on this never being null.
        init => _outcomes = value ?? [];
    }

    /// <summary>
    /// Derived: true when any outcome is <see cref="SpecificationOutcomeKind.Refusal" />.
    /// </summary>
    [JsonIgnore]
    public bool Refuses => Outcomes.Any(x => x.Kind == SpecificationOutcomeKind.Refusal);

    /// <summary>True when given events, context, act, outcomes, clock, tenant and actor are all absent.</summary>
    [JsonIgnore]
    public bool IsEmpty =>
        GivenEvents.Count == 0 && Context.Count == 0 && Act == null && Outcomes.Count == 0 && Clock == null && Tenant == null &&
        Actor == null;

    /// <summary>
    /// Every descriptor shares this one instance as its default for an absent map, so it has to
    /// stay empty.
    /// </summary>
    internal static readonly IReadOnlyDictionary<string, string> NoValues = new Dictionary<string, string>();
}

/// <summary>
/// A seeded event in the <see cref="SpecificationBody.GivenEvents" />. Carries its
/// <see cref="Values" />, optional <see cref="Stream" /> and <see cref="Tags" />.
/// </summary>
/// <param name="Event">The event’s simple type name. Mandatory.</param>
public sealed record GivenEventDescriptor(string Event)
{
    /// <summary>
    /// Both maps start as the shared empty map, so Values and Tags are never null, even when the
    /// initializer omits them.
    /// </summary>
    private IReadOnlyDictionary<string, string> _values = SpecificationBody.NoValues;
    private IReadOnlyDictionary<string, string> _tags = SpecificationBody.NoValues;

    /// <summary>The event’s simple type name. Mandatory.</summary>
    public string Event { get; init; } = Event;

    /// <summary>
    /// Property-value pairs for the event. Optional; empty means no value set.
    /// </summary>
    public IReadOnlyDictionary<string, string> Values
    {
        get => _values;
        init => _values = value ?? SpecificationBody.NoValues;
    }

    /// <summary>
    /// Target stream. Optional.
    /// </summary>
    public string? Stream { get; init; }

    /// <summary>Optional tags accompanying the event.</summary>
    public IReadOnlyDictionary<string, string> Tags
    {
        get => _tags;
        init => _tags = value ?? SpecificationBody.NoValues;
    }

    /// <summary>
    /// For example, Event "Opened", Values { Id: 7 } and Stream "s1" give "Opened { Id: 7 } on s1".
    /// Empty Values and a null Stream leave only the name.
    /// </summary>
    public override string ToString() => Event + SpecificationText.Values(Values) + (Stream == null ? "" : $" on {Stream}");
}

/// <summary>
/// A read-model row in the given context. Optional.
/// </summary>
/// <param name="ReadModel">The read-model / table name. Mandatory.</param>
public sealed record ContextReadModelDescriptor(string ReadModel)
{
    private IReadOnlyDictionary<string, string> _values = SpecificationBody.NoValues;

    /// <summary>The read-model / table name. Mandatory.</summary>
    public string ReadModel { get; init; } = ReadModel;

    /// <summary>
    /// The row values.
    /// </summary>
    public IReadOnlyDictionary<string, string> Values
    {
        get => _values;
        init => _values = value ?? SpecificationBody.NoValues;
    }

    /// <summary>
    /// Multiple rows of the same type: one value map per row.
    /// </summary>
    public IReadOnlyList<IReadOnlyDictionary<string, string>>? Rows { get; init; }

    public override string ToString()
    {
        // When Rows is set, it takes precedence over Values in the text. An empty Rows list still
        // gives "Orders (0 rows)".
        if (Rows != null)
        {
            return $"{ReadModel} ({Rows.Count} rows)";
        }

        return ReadModel + SpecificationText.Values(Values);
    }
}

/// <summary>Shared "{ key: value, … }" rendering for the descriptor strings.</summary>
internal static class SpecificationText
{
    public static string Values(IReadOnlyDictionary<string, string> values)
    {
        // An empty map adds nothing, so an event with no values prints without an empty pair of
        // braces.
        if (values.Count == 0)
        {
            return "";
        }

        // For example, { a: 1, b: 2 } gives " { a: 1, b: 2 }" with a leading space, in the map's
        // own enumeration order.
        return " { " + string.Join(", ", values.Select(x => x.Key + ": " + x.Value)) + " }";
    }
}

/// <summary>Whether a specification was agreed or is only proposed.</summary>
public enum SpecificationStatus
{
    Agreed,
    Proposed,
}
