using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Every type a model holds — in its slices, aggregates, tags and shapes — walked or replaced in
/// one pass. A holder without a provenance counts as the enum's default.
/// </summary>
internal static class EventModelTypeMap
{
    /// <summary>Visits every type of <paramref name="model"/>; a struct visitor keeps its state.</summary>
    public static void Walk<TVisitor>(EventModelDescriptor model, ref TVisitor visitor) where TVisitor : IEventModelTypeVisitor =>
        visitor = walk(visitor, visit => Map(model, visit));

    /// <summary>Visits every type of <paramref name="slice"/>; a struct visitor keeps its state.</summary>
    public static void Walk<TVisitor>(EventModelSliceDescriptor slice, ref TVisitor visitor) where TVisitor : IEventModelTypeVisitor =>
        visitor = walk(visitor, visit => Map(slice, visit));

    // The lambda holds the visitor, which is handed back once the map has shown it every type.
    private static TVisitor walk<TVisitor>(TVisitor visitor, Action<Func<TypeDescriptor, EventModelProvenance, TypeDescriptor>> map)
        where TVisitor : IEventModelTypeVisitor
    {
        map((type, rung) =>
        {
            visitor.Visit(type, rung);
            return type;
        });
        return visitor;
    }

    /// <summary>A copy of <paramref name="model"/> with every type replaced by <paramref name="map"/>'s answer.</summary>
    public static EventModelDescriptor Map(EventModelDescriptor model, Func<TypeDescriptor, EventModelProvenance, TypeDescriptor> map) => model with
    {
        Slices = model.Slices.Select(x => Map(x, map)).ToList(),
        Aggregates = model.Aggregates.Select(x =>
        {
            var rung = x.Provenance ?? default;
            return x with
            {
                Type = map(x.Type, rung),
                AppliedEvents = x.AppliedEvents.Select(t => map(t, rung)).ToList(),
                IdentityType = x.IdentityType is null ? null : map(x.IdentityType, rung)
            };
        }).ToList(),
        Tags = model.Tags.Select(x => x with
        {
            Type = x.Type is null ? null : map(x.Type, x.Provenance ?? default),
            InnerType = x.InnerType is null ? null : map(x.InnerType, x.Provenance ?? default)
        }).ToList(),
        Shapes = model.Shapes.Select(x =>
        {
            var rung = x.Provenance ?? default;
            return x with
            {
                Type = map(x.Type, rung),
                Fields = x.Fields.Select(f => f with
                {
                    Type = map(f.Type, rung),
                    Mapping = f.Mapping is null ? null : f.Mapping with { Source = map(f.Mapping.Source, rung) }
                }).ToList()
            };
        }).ToList()
    };

    /// <summary>A copy of <paramref name="slice"/> with every type replaced by <paramref name="map"/>'s answer.</summary>
    public static EventModelSliceDescriptor Map(EventModelSliceDescriptor slice, Func<TypeDescriptor, EventModelProvenance, TypeDescriptor> map)
    {
        var rung = slice.Provenance ?? default;
        TypeDescriptor? one(TypeDescriptor? type) => type is null ? null : map(type, rung);
        IReadOnlyList<TypeDescriptor> all(IReadOnlyList<TypeDescriptor> types) => types.Select(x => map(x, rung)).ToList();

        // The initializers run in the order written, which is the order the types are visited in.
        return slice with
        {
            Trigger = one(slice.Trigger),
            Handler = one(slice.Handler),
            EmittedEvents = all(slice.EmittedEvents),
            ConsumedEvents = all(slice.ConsumedEvents),
            ReadModelTypes = all(slice.ReadModelTypes),
            ProjectionTypes = all(slice.ProjectionTypes),
            PublishedMessages = all(slice.PublishedMessages),
            ReadsFrom = all(slice.ReadsFrom),
            AggregateTypes = all(slice.AggregateTypes),
            Reads = slice.Reads.Select(x => x with { Type = map(x.Type, rung) }).ToList(),
            BoundaryQuery = slice.BoundaryQuery.IsEmpty
                ? slice.BoundaryQuery
                : new BoundaryQueryDescriptor(slice.BoundaryQuery.Terms.Select(x => x with { EventTypes = all(x.EventTypes) }).ToList()),
            DeciderModel = one(slice.DeciderModel),
            StartsStream = one(slice.StartsStream),
            TriggerOrigin = slice.TriggerOrigin?.ProjectionType is { } projection
                ? slice.TriggerOrigin with { ProjectionType = map(projection, rung) }
                : slice.TriggerOrigin
        };
    }
}
