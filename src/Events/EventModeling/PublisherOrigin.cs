using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// How a projection is observable from outside its plane: via an
/// HTTP endpoint, a gRPC method, or both, with an optional free-text label.
/// </summary>
/// <remarks>
/// The facts are data and the words are a projection of them — the labels
/// below are the existing convention every handler already writes, so adding
/// structure beside them changes no renderer's output.
/// </remarks>
public sealed record PublisherOrigin
{
    /// <summary>
    /// The HTTP route (<c>GET /payments/{id}</c>). The method and route name
    /// are named facts of the endpoint, not positions inside the path: they
    /// are the surface the named <c>Json</c> contract travels on.
    /// Route names are unique across the whole document.
    /// </summary>
    public string? HttpRoute { get; init; }

    /// <summary>
    /// The HTTP method of <see cref="HttpRoute"/> — <c>GET</c>, <c>Sse</c>,
    /// and so on, as the source spells it. For a gRPC route the same facts
    /// are <see cref="GrpcService"/> and <see cref="GrpcMethod"/> instead.
    /// </summary>
    public string? HttpMethod { get; init; }

    /// <summary>Declared only when it differs from the convention, which is the route itself.</summary>
    public string? HttpRouteName { get; init; }

    /// <summary>The gRPC service (<c>Storage.KeyValue</c>).</summary>
    public string? GrpcService { get; init; }

    /// <summary>The gRPC method (<c>Watch</c>).</summary>
    public string? GrpcMethod { get; init; }

    /// <summary>
    /// The type the government <i>is over</i> — a
    /// live projection in the named-contract sense, which is a different
    /// thing from a <i>type</i>, so it wears <see cref="TypeDescriptor"/>
    /// and a producer can match it to a schema with
    /// <see cref="TypeDescriptor.SameDeclaration"/>. Null when the
    /// government is not over a type: <c>Publishes "IHook GetHook"</c>, or
    /// <c>Publishes gRPC Watch</c> served straight off the aggregate.
    /// </summary>
    public TypeDescriptor? ProjectionType { get; init; }

    /// <summary>
    /// The free-text part the convention leaves around the endpoint for a
    /// reader (<c>- /payments/{id} - a GET by endpoint</c>), kept so the
    /// rendered fact is the one the source spelled — absent when
    /// <see cref="HttpRoute"/> is a <see cref="ProjectionType"/> someone
    /// built in code and no text was kept.
    /// </summary>
    public string? Label { get; init; }
}
