using System.Collections.Generic;
using System.Linq;

namespace JasperFx.Events.EventModeling;

/// <summary>
///     A specification's &quot;When&quot; verb — what the acting boundary does: a received
///     or published message, a requested endpoint, queried read-model data, elapsed
///     business time, a foreign event, or the execution of scheduled messages.
/// </summary>
public sealed record SpecificationActDescriptor
{
    /// <summary>Builds an act of the given kind; the With/By members carry the subject.</summary>
    public SpecificationActDescriptor(SpecificationActKind Kind)
    {
        // Only Kind is set here. The factories fill in just the members their kind uses, so the
        // others keep their defaults: null, or an empty dictionary for Values and RouteValues.
        this.Kind = Kind;
    }

    /// <summary>The verb.</summary>
    public SpecificationActKind Kind { get; init; }

    /// <summary>
    ///     The message type of <see cref="SpecificationActKind.MessageReceived"/> and
    ///     <see cref="SpecificationActKind.MessagePublished"/>, the read-model name of
    ///     <see cref="SpecificationActKind.ReadModelQueried"/>, the event of
    ///     <see cref="SpecificationActKind.ForeignEventReceived"/>, or the body text of
    ///     <see cref="SpecificationActKind.HttpRequest"/>. Null for the other kinds.
    /// </summary>
    public string? Subject { get; init; }

    /// <summary>
    /// Defaulting to the shared NoValues keeps Values non-null even when no initializer sets it.
    /// ToString passes Values to SpecificationText.Values for most kinds without checking it first.
    /// </summary>
    private IReadOnlyDictionary<string, string> _values = SpecificationBody.NoValues;

    /// <summary>
    ///     Column values bound to the act (message values, form values or query parameters).
    ///     Empty when nothing was bound.
    /// </summary>
    public IReadOnlyDictionary<string, string> Values
    {
        get => _values;
        // A null assignment falls back to NoValues, so the factories can pass their optional null
        // arguments straight through and readers never see null.
        init => _values = value ?? SpecificationBody.NoValues;
    }

    /// <summary>
    ///     The endpoint method (<see cref="SpecificationActKind.HttpRequest"/>), e.g. GET;
    ///     null for the other kinds.
    /// </summary>
    public string? Method { get; init; }

    /// <summary>
    ///     The endpoint path (<see cref="SpecificationActKind.HttpRequest"/>), e.g.
    ///     /trips/{tripId}; null for the other kinds.
    /// </summary>
    public string? Route { get; init; }

    /// <summary>
    /// Like Values, this starts as NoValues so RouteValues is non-null for every kind, not only
    /// HttpRequest.
    /// </summary>
    private IReadOnlyDictionary<string, string> _routeValues = SpecificationBody.NoValues;

    /// <summary>
    ///     Substitutions for the route's {placeholders}. Empty when none were bound.
    /// </summary>
    public IReadOnlyDictionary<string, string> RouteValues
    {
        get => _routeValues;
        // Null falls back to NoValues here too, which lets HttpRequest forward a routeValues
        // argument it was not given.
        init => _routeValues = value ?? SpecificationBody.NoValues;
    }

    /// <summary>
    ///     The elapsed business time as text (<see cref="SpecificationActKind.TimeAdvances"/>),
    ///     e.g. <c>7 days</c>; null for the other kinds.
    /// </summary>
    public string? By { get; init; }

    /// <summary>When a message is received.</summary>
    public static SpecificationActDescriptor MessageReceived(string message, IReadOnlyDictionary<string, string>? values = null) => new(SpecificationActKind.MessageReceived)
    {
        Subject = message,
        Values = values
    };

    /// <summary>When a message is published (<see cref="SpecificationActKind.MessagePublished"/>).</summary>
    public static SpecificationActDescriptor MessagePublished(string message, IReadOnlyDictionary<string, string>? values = null) => new(SpecificationActKind.MessagePublished)
    {
        Subject = message,
        Values = values
    };

    /// <summary>
    ///     When an endpoint is requested (<see cref="SpecificationActKind.HttpRequest"/>).
    ///     <paramref name="body"/> is the request body text; <paramref name="values"/> are
    ///     bound request values; <paramref name="routeValues"/> substitute the route's
    ///     placeholders.
    /// </summary>
    public static SpecificationActDescriptor HttpRequest(string method, string route, string? body = null, IReadOnlyDictionary<string, string>? values = null, IReadOnlyDictionary<string, string>? routeValues = null) => new(SpecificationActKind.HttpRequest)
    {
        Method = method,
        Route = route,
        Subject = body,
        Values = values,
        RouteValues = routeValues
    };

    /// <summary>When read-model data is queried (<see cref="SpecificationActKind.ReadModelQueried"/>).</summary>
    public static SpecificationActDescriptor ReadModelQueried(string readModel, IReadOnlyDictionary<string, string>? parameters = null) => new(SpecificationActKind.ReadModelQueried)
    {
        Subject = readModel,
        Values = parameters
    };

    /// <summary>When elapsed business time passes (<see cref="SpecificationActKind.TimeAdvances"/>).</summary>
    public static SpecificationActDescriptor TimeAdvances(string by) => new(SpecificationActKind.TimeAdvances)
    {
        By = by
    };

    /// <summary>When a foreign event arrives from outside the slice (<see cref="SpecificationActKind.ForeignEventReceived"/>).</summary>
    public static SpecificationActDescriptor ForeignEventReceived(string @event, IReadOnlyDictionary<string, string>? values = null) => new(SpecificationActKind.ForeignEventReceived)
    {
        Subject = @event,
        Values = values
    };

    /// <summary>
    ///     When the scheduled messages are executed now
    ///     (<see cref="SpecificationActKind.ScheduledMessagesExecute"/>).
    /// </summary>
    public static SpecificationActDescriptor ScheduledMessagesExecute() => new(SpecificationActKind.ScheduledMessagesExecute);

    /// <summary>
    /// Deconstructs to Kind alone, the one value the constructor takes.
    /// </summary>
    public void Deconstruct(out SpecificationActKind Kind)
    {
        Kind = this.Kind;
    }

    /// <inheritdoc />
    public override string ToString() => Kind switch
    {
        SpecificationActKind.MessageReceived => Subject + SpecificationText.Values(Values) + " received",
        SpecificationActKind.MessagePublished => Subject + SpecificationText.Values(Values) + " published",
        SpecificationActKind.HttpRequest => $"{Method} {Route}{(Subject is null ? "" : " " + Subject)}{SpecificationText.Values(Values)}",
        SpecificationActKind.ReadModelQueried => Subject + " queried" + SpecificationText.Values(Values),
        SpecificationActKind.TimeAdvances => "time advances by " + By,
        SpecificationActKind.ForeignEventReceived => Subject + SpecificationText.Values(Values) + " arrives from outside",
        SpecificationActKind.ScheduledMessagesExecute => "scheduled messages execute",
        _ => Kind.ToString()
    };
}

/// <summary>The verb of a <see cref="SpecificationActDescriptor"/>.</summary>
public enum SpecificationActKind
{
    MessageReceived,
    MessagePublished,
    HttpRequest,
    ReadModelQueried,
    TimeAdvances,
    ForeignEventReceived,
    ScheduledMessagesExecute,
}
