using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// A way one slice feeds another — an event the producer holds continuing on the consumer, or a
/// consumer's output showing up in its producer's read model.
/// </summary>
/// <remarks>
/// Every link here is one the code makes, with the type that carries it.
/// </remarks>
public sealed record EventModelLink(
    /// <summary>
    /// Name of the slice the flow leaves — its producer.
    /// </summary>
    string FromSlice,
    /// <summary>
    /// The specific element it leaves by, as <see cref="EventModelElement.IdFor"/> would mint it.
    /// </summary>
    string FromElementId,
    /// <summary>
    /// Name of the slice the flow arrives at — its consumer or projector.
    /// </summary>
    string ToSlice,
    /// <summary>
    /// The specific element it arrives at, as <see cref="EventModelElement.IdFor"/> would mint it.
    /// </summary>
    string ToElementId,
    EventModelLinkKind Kind,
    /// <summary>
    /// The type that carries the flow, which is what proves the link exists.
    /// </summary>
    TypeDescriptor Via);

/// <summary>
/// The shape of a <see cref="EventModelLink"/> — what kind of flow it is, so it can be drawn and
/// read distinctly rather than all looking like "A sends X to B".
/// </summary>
public enum EventModelLinkKind
{
    /// <summary>
    /// A command the producer emits, consumed by this slice.
    /// </summary>
    CommandTriggers,

    /// <summary>
    /// An event the producer emits that is this slice's command or trigger.
    /// </summary>
    EventTriggers,

    /// <summary>
    /// A message the producer publishes that is this slice's command or trigger.
    /// </summary>
    MessageTriggers,

    /// <summary>
    /// An event the producer emits that this slice consumes.
    /// </summary>
    EventConsumed,

    /// <summary>
    /// A read model the producer projects that this slice reads from.
    /// </summary>
    ReadModelRead,
}

/// <summary>
/// The implementation flow across a model's slices, computed from its descriptors.
/// </summary>
public static class EventModelLinks
{
    /// <summary>
    /// The flow there is between a model's slices, ordered by producer, consumer, kind and the
    /// carrying type's full name.
    /// </summary>
    public static IReadOnlyList<EventModelLink> Compute(EventModelDescriptor model)
    {
        ArgumentNullException.ThrowIfNull(model);

        var slices = model.Slices;

        // With fewer than two slices there is no pair of distinct slices, so there is nothing to
        // link.
        if (slices.Count < 2) return [];

        // The slice positions are kept so the final order follows the model's slice order rather
        // than slice names.
        var links = new List<(int cause, int effect, EventModelLink link)>();

        for (var causeIndex = 0; causeIndex < slices.Count; causeIndex++)
        {
            var cause = slices[causeIndex];

            for (var effectIndex = 0; effectIndex < slices.Count; effectIndex++)
            {
                // A slice never links to itself, even when it consumes an event it emits.
                if (causeIndex == effectIndex) continue;

                var effect = slices[effectIndex];

                // Every ordered pair is visited, so A to B and B to A are found separately. The
                // work grows with the square of the slice count.
                foreach (var link in between(cause, effect))
                {
                    links.Add((causeIndex, effectIndex, link));
                }
            }
        }

        // Kind sorts by its declaration order and Via by ordinal full name. OrderBy is stable, so
        // full ties keep the order they were found in.
        return links
            .OrderBy(x => x.cause)
            .ThenBy(x => x.effect)
            .ThenBy(x => x.link.Kind)
            .ThenBy(x => x.link.Via.FullName, StringComparer.Ordinal)
            .Select(x => x.link)
            .ToList();
    }

    /// <summary>
    /// The links there are from one slice to another.
    /// </summary>
    private static IEnumerable<EventModelLink> between(
        EventModelSliceDescriptor cause,
        EventModelSliceDescriptor effect)
    {
        // An event the producer emits that this slice consumes.
        foreach (var consumed in effect.ConsumedEvents)
        {
            foreach (var emitted in cause.EmittedEvents)
            {
                // Types are compared with SameType rather than by reference, so two descriptors of
                // one type match.
                if (!sameType(emitted, consumed)) continue;

                // Normalized to the consumer's own declaration of the type, so the receiving
                // element derives the same identity the producing one did.
                var received = effect.EmittedEvents.FirstOrDefault(x => EventModelSliceDescriptor.SameType(x, consumed)) ?? consumed;

                // The carrying type is the producer's descriptor, while the arriving element is
                // named from the consumer's.
                yield return new EventModelLink(
                    cause.Name,
                    EventModelElement.IdFor(cause.Name, EventModelElementKind.Event, emitted.FullName),
                    effect.Name,
                    EventModelElement.IdFor(effect.Name, EventModelElementKind.Event, received.FullName),
                    EventModelLinkKind.EventConsumed,
                    emitted);
            }
        }

        // This slice's command or trigger, when the producer emits it as an event or publishes
        // it as a message.
        foreach (var (type, kind) in new[]
                 {
                     (effect.CommandType, EventModelElementKind.Command),
                     (effect.TriggerType, EventModelElementKind.Trigger),
                 })
        {
            // A slice with no command or no trigger simply skips that entry.
            if (type is null) continue;

            foreach (var emitted in cause.EmittedEvents)
            {
                if (!sameType(emitted, type)) continue;

                // The arriving element takes the effect's kind, Command or Trigger, and its own
                // type's name.
                yield return new EventModelLink(
                    cause.Name,
                    EventModelElement.IdFor(cause.Name, EventModelElementKind.Event, emitted.FullName),
                    effect.Name,
                    EventModelElement.IdFor(effect.Name, kind, type.FullName),
                    EventModelLinkKind.EventTriggers,
                    emitted);
            }

            // A type the producer both emits and publishes yields two links, one of each kind.
            foreach (var published in cause.PublishedMessages)
            {
                if (!sameType(published, type)) continue;

                yield return new EventModelLink(
                    cause.Name,
                    EventModelElement.IdFor(cause.Name, EventModelElementKind.Message, published.FullName),
                    effect.Name,
                    EventModelElement.IdFor(effect.Name, kind, type.FullName),
                    EventModelLinkKind.MessageTriggers,
                    published);
            }
        }

        // A read model the producer projects, which this slice reads from.
        foreach (var read in effect.ReadsFrom)
        {
            foreach (var projected in cause.ReadModelTypes)
            {
                // Every projected read model that matches yields its own link, even when several
                // match the same read.
                if (!sameType(projected, read)) continue;

                // Normalized to the consumer's declaration for the same reason as above: the link
                // must end where the receiving element is.
                var landed = effect.ReadModelTypes.FirstOrDefault(x => EventModelSliceDescriptor.SameType(x, read)) ?? read;

                yield return new EventModelLink(
                    cause.Name,
                    EventModelElement.IdFor(cause.Name, EventModelElementKind.ReadModel, projected.FullName),
                    effect.Name,
                    EventModelElement.IdFor(effect.Name, EventModelElementKind.ReadModel, landed.FullName),
                    EventModelLinkKind.ReadModelRead,
                    projected);
            }
        }
    }

    private static bool sameType(TypeDescriptor left, TypeDescriptor right) =>
        EventModelSliceDescriptor.SameType(left, right);
}
