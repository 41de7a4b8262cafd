using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// One observed publication-boundary fact: <paramref name="HandlerType"/> publishes zero or more <paramref name="EmittedEvents"/> in response to <paramref name="MessageType"/>, optionally targeting <paramref name="TargetAggregate"/>.
/// Can be turned into the trigger side of an implicit slice via <see cref="ToSliceDescriptor"/>.
/// </summary>
/// <param name="HandlerType">The CLR handler / endpoint / scheduled type — the <i>publisher</i> in the boundary. Null for a <see cref="PublisherKind.ProjectionSideEffect"/> (a projection lifecycle hook has no per-instance handler type); non-null for every other kind.</param>
/// <param name="MessageType">The trigger of the publication. For handlers this is the message type; for HTTP endpoints the inbound body type; for scheduled messages the scheduled command type; for projection side-effects the projected aggregate / view type.</param>
/// <param name="EmittedEvents">The events the publisher emits. A null value is treated as empty. Empty is meaningful: an HTTP endpoint that synchronously queries state without emitting events is a valid contributor.</param>
/// <param name="TargetAggregate">The aggregate the publisher targets. Null when the publisher doesn't reliably resolve to a single aggregate (multi-aggregate handlers, or no aggregate at all — e.g. a notification handler that only writes to a sink).</param>
public sealed record HandlerRelationshipDescriptor(TypeDescriptor? HandlerType, TypeDescriptor MessageType, IReadOnlyList<TypeDescriptor> EmittedEvents, TypeDescriptor? TargetAggregate)
{
    /// <summary>
    /// This re-declares the positional property so that a null constructor argument becomes an
    /// empty list. ToSliceDescriptor passes this list straight through and relies on it being
    /// non-null.
    /// </summary>
    public IReadOnlyList<TypeDescriptor> EmittedEvents { get; init; } = EmittedEvents ?? [];

    /// <summary>
    /// Which kind of publication this is. Default <see cref="PublisherKind.Handler"/>.
    /// </summary>
    public PublisherKind Kind { get; init; }

    /// <summary>
    /// Carrier-neutral provenance for the publication, such as the publisher method / emitter function name (or endpoint route, for HTTP).
    /// </summary>
    public PublisherOrigin? Origin { get; init; }

    /// <summary>
    /// The <c>HandleAsync</c> / <c>Handle</c> / <c>Consume</c> / <c>Decide</c> entry-point name on the publisher's <see cref="HandlerType"/>. Null for <see cref="PublisherKind.ProjectionSideEffect"/> (the trigger lives on the projection's <see cref="MessageType"/>, not on the publisher). Carriers that don't track this concept leave it at the default of <c>null</c>.
    /// </summary>
    public string? HandlerMethod { get; init; }

    /// <summary>
    /// Materialize this boundary fact as an <see cref="EventModelSliceDescriptor"/> — the
    /// implicit-slice projection over the relationship. The trigger kind, pattern, and
    /// outputs are derived from <see cref="Kind"/> and <see cref="EmittedEvents"/>:
    /// handlers, inbound HTTP / gRPC and direct bus calls collapse to a Command slice on the inbound type,
    /// scheduled publications and projection side-effects materialize as an Automation slice,
    /// and external publications materialize as a Translation slice.
    ///
    /// <para>The slice name defaults to the trigger type's name; pass <paramref name="sliceName"/>
    /// to override (e.g. when the model author has chosen a different name and you need to
    /// reproduce the same key shape for cross-referencing).</para>
    /// </summary>
    public EventModelSliceDescriptor ToSliceDescriptor(string? sliceName = null)
    {
        // The casts to TriggerKind? give every arm the same tuple type, so the null arms compile
        // alongside the others. Handler and DirectBusCall both produce MessageHandler, so the
        // resulting slice cannot tell them apart. A Kind value outside the listed members does not
        // throw. It falls back to a Command slice with no trigger kind.
        var (pattern, triggerKind) = Kind switch
        {
            // In-process and durable messaging handlers both correspond to a Command slice
            // with the designated trigger message.
            PublisherKind.Handler => (SlicePattern.Command, (TriggerKind?)TriggerKind.MessageHandler),

            // Inbound HTTP — the wire body is the intent, even though the
            // origination is an external process.
            PublisherKind.HttpEndpoint => (SlicePattern.Command, (TriggerKind?)TriggerKind.Http),

            // Inbound gRPC — same Command-slice collapse as HTTP, but the
            // trigger carries the gRPC kind so visualizers can label the wire channel correctly.
            PublisherKind.GrpcEndpoint => (SlicePattern.Command, (TriggerKind?)TriggerKind.Grpc),

            // Direct bus call from inside a handler — a causal edge between two slices.
            PublisherKind.DirectBusCall => (SlicePattern.Command, (TriggerKind?)TriggerKind.MessageHandler),

            // A reaction to a fact already written. Pure automation,
            // no designated trigger message; the trigger is the projection itself.
            PublisherKind.ProjectionSideEffect => (SlicePattern.Automation, null),

            // Scheduled work that emits one or more events. No external caller fires this;
            // recorded under TriggerKind.JobScheduler.
            PublisherKind.Scheduled => (SlicePattern.Automation, (TriggerKind?)TriggerKind.JobScheduler),

            // Anything outside the application — e.g. a third-party webhook.
            // Maps to the Translation pattern.
            PublisherKind.External => (SlicePattern.Translation, (TriggerKind?)TriggerKind.External),

            _ => (SlicePattern.Command, (TriggerKind?)null)
        };

        // Without sliceName, the name is MessageType.Name, so relationships that share a trigger
        // type produce slices with the same name. Context is null when Origin is null. Stream is
        // always null, and the two trailing lists are always empty. AggregateTypes holds at most
        // one entry. For example, a Scheduled relationship with no target aggregate becomes an
        // Automation slice with JobScheduler and empty AggregateTypes.
        return new EventModelSliceDescriptor(
            Name: sliceName ?? MessageType.Name,
            Context: Origin?.Label,
            Stream: null,
            Trigger: MessageType,
            Handler: HandlerType,
            EmittedEvents: EmittedEvents,
            [],
            [])
        {
            Pattern = pattern,
            TriggerKind = triggerKind,
            TriggerOrigin = Origin,
            HandlerMethod = HandlerMethod,
            AggregateTypes = TargetAggregate is null ? [] : [TargetAggregate]
        };
    }
}

/// <summary>Which kind of publication a <see cref="HandlerRelationshipDescriptor"/> records.</summary>
public enum PublisherKind
{
    Handler,
    HttpEndpoint,
    GrpcEndpoint,
    DirectBusCall,
    ProjectionSideEffect,
    Scheduled,
    External,
}
