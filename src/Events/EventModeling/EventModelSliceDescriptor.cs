using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// One slice of an event model: what triggers it, what handles it, the events it emits and
/// consumes, the read models it projects or reads, and where it sits.
/// </summary>
public sealed record EventModelSliceDescriptor(
    string Name,
    string? Context,
    string? Stream,
    TypeDescriptor? Trigger,
    TypeDescriptor? Handler,
    IReadOnlyList<TypeDescriptor> EmittedEvents,
    IReadOnlyList<TypeDescriptor> ConsumedEvents,
    IReadOnlyList<TypeDescriptor> ReadModelTypes)
{
    private IReadOnlyList<TypeDescriptor> _emittedEvents = EmittedEvents ?? [];
    private IReadOnlyList<TypeDescriptor> _consumedEvents = ConsumedEvents ?? [];
    private IReadOnlyList<TypeDescriptor> _readModelTypes = ReadModelTypes ?? [];
    private IReadOnlyList<TypeDescriptor> _projectionTypes = [];
    private IReadOnlyList<TypeDescriptor> _publishedMessages = [];
    private IReadOnlyList<TypeDescriptor> _readsFrom = [];
    private IReadOnlyList<TypeDescriptor> _aggregateTypes = [];
    private IReadOnlyList<BoundaryReadDescriptor> _reads = [];
    private IReadOnlyList<HotspotDescriptor> _hotspots = [];

    /// <summary>The events the slice emits.</summary>
    public IReadOnlyList<TypeDescriptor> EmittedEvents { get => _emittedEvents; init => _emittedEvents = value ?? []; }

    /// <summary>The events the slice consumes.</summary>
    public IReadOnlyList<TypeDescriptor> ConsumedEvents { get => _consumedEvents; init => _consumedEvents = value ?? []; }

    /// <summary>The read models the slice shows or projects into.</summary>
    public IReadOnlyList<TypeDescriptor> ReadModelTypes { get => _readModelTypes; init => _readModelTypes = value ?? []; }

    /// <summary>The projections the slice runs.</summary>
    public IReadOnlyList<TypeDescriptor> ProjectionTypes { get => _projectionTypes; init => _projectionTypes = value ?? []; }

    /// <summary>The messages the slice publishes.</summary>
    public IReadOnlyList<TypeDescriptor> PublishedMessages { get => _publishedMessages; init => _publishedMessages = value ?? []; }

    /// <summary>The read models the slice reads from.</summary>
    public IReadOnlyList<TypeDescriptor> ReadsFrom { get => _readsFrom; init => _readsFrom = value ?? []; }

    /// <summary>The aggregates the slice acts against.</summary>
    public IReadOnlyList<TypeDescriptor> AggregateTypes { get => _aggregateTypes; init => _aggregateTypes = value ?? []; }

    /// <summary>The tagged reads a boundary slice consults.</summary>
    public IReadOnlyList<BoundaryReadDescriptor> Reads { get => _reads; init => _reads = value ?? []; }

    /// <summary>The subset-query a boundary slice consults; empty when it has none.</summary>
    public BoundaryQueryDescriptor BoundaryQuery { get; init; } = BoundaryQueryDescriptor.Empty;

    /// <summary>The hotspots the slice carries.</summary>
    public IReadOnlyList<HotspotDescriptor> Hotspots { get => _hotspots; init => _hotspots = value ?? []; }

    /// <summary>The slice's pattern; <c>null</c> reads as a command slice.</summary>
    public SlicePattern? Pattern { get; init; }

    /// <summary>What fires the slice.</summary>
    public TriggerKind? TriggerKind { get; init; }

    /// <summary>Where the publication that fires the slice is observable.</summary>
    public PublisherOrigin? TriggerOrigin { get; init; }

    /// <summary>The entry-point method on <see cref="Handler"/>.</summary>
    public string? HandlerMethod { get; init; }

    /// <summary>The domain the slice belongs to.</summary>
    public string? Domain { get; init; }

    /// <summary>The chapter the slice sits in.</summary>
    public string? Chapter { get; init; }

    /// <summary>The model a decider decides over.</summary>
    public TypeDescriptor? DeciderModel { get; init; }

    /// <summary>The aggregate whose stream the slice starts.</summary>
    public TypeDescriptor? StartsStream { get; init; }

    /// <summary>How strongly the slice is established.</summary>
    public EventModelProvenance? Provenance { get; init; }

    /// <summary>The provenances of the slices merged into this one.</summary>
    private IReadOnlyList<EventModelProvenance> MergedRungs { get; init; } = [];

    /// <summary>The trigger, when the slice is a command slice (no pattern, or Command).</summary>
    public TypeDescriptor? CommandType => Pattern is null or SlicePattern.Command ? Trigger : null;

    /// <summary>The trigger, when the slice is of any other pattern.</summary>
    public TypeDescriptor? TriggerType => Pattern is null or SlicePattern.Command ? null : Trigger;

    /// <summary>
    /// Whether two descriptors name one type: the full names agree, and so do the assembly names
    /// where both carry one — a declaration matches the scanned type of its full name.
    /// </summary>
    public static bool SameType(TypeDescriptor first, TypeDescriptor second) =>
        string.Equals(first.FullName, second.FullName, StringComparison.Ordinal)
        && (string.IsNullOrEmpty(first.AssemblyName) || string.IsNullOrEmpty(second.AssemblyName)
            || string.Equals(first.AssemblyName, second.AssemblyName, StringComparison.Ordinal));

    /// <summary>This slice stamped with <paramref name="provenance"/> when it carries none.</summary>
    public EventModelSliceDescriptor WithProvenance(EventModelProvenance provenance) =>
        Provenance is null ? this with { Provenance = provenance } : this;

    /// <summary>Whether this slice, or any slice merged into it, carries <paramref name="rung"/>.</summary>
    public bool HasRung(EventModelProvenance rung) => Provenance == rung || MergedRungs.Contains(rung);

    /// <summary>
    /// This slice joined with another of its name. Two different handlers are not folded: this
    /// slice is kept with a <see cref="HotspotOrigin.SliceCollision"/> hotspot.
    /// </summary>
    public EventModelSliceDescriptor Merge(EventModelSliceDescriptor other)
    {
        ArgumentNullException.ThrowIfNull(other);

        var firstRank = Provenance ?? default;
        var secondRank = other.Provenance ?? default;
        if (Handler is { } handler && other.Handler is { } otherHandler && !SameType(handler, otherHandler))
        {
            var collision = HotspotDescriptor.SliceCollision(Name,
                new EventModelClaim(firstRank, handler.FullName),
                new EventModelClaim(secondRank, otherHandler.FullName));
            return this with { Hotspots = join(Hotspots, [collision], sameHotspot) };
        }

        var merged = this with
        {
            Context = Context ?? other.Context,
            Stream = Stream ?? other.Stream,
            Trigger = Trigger ?? other.Trigger,
            Handler = Handler ?? other.Handler,
            EmittedEvents = join(EmittedEvents, other.EmittedEvents, SameType),
            ConsumedEvents = join(ConsumedEvents, other.ConsumedEvents, SameType),
            ReadModelTypes = join(ReadModelTypes, other.ReadModelTypes, SameType),
            ProjectionTypes = join(ProjectionTypes, other.ProjectionTypes, SameType),
            PublishedMessages = join(PublishedMessages, other.PublishedMessages, SameType),
            ReadsFrom = join(ReadsFrom, other.ReadsFrom, SameType),
            AggregateTypes = join(AggregateTypes, other.AggregateTypes, SameType),
            Reads = join(Reads, other.Reads, (x, y) => string.Equals(x.Tag, y.Tag, StringComparison.Ordinal) && SameType(x.Type, y.Type)),
            BoundaryQuery = BoundaryQuery.IsEmpty ? other.BoundaryQuery : BoundaryQuery,
            Hotspots = join(Hotspots, other.Hotspots, sameHotspot),
            Pattern = Pattern ?? other.Pattern,
            TriggerKind = TriggerKind ?? other.TriggerKind,
            TriggerOrigin = TriggerOrigin ?? other.TriggerOrigin,
            HandlerMethod = HandlerMethod ?? other.HandlerMethod,
            Domain = Domain ?? other.Domain,
            Chapter = Chapter ?? other.Chapter,
            DeciderModel = DeciderModel ?? other.DeciderModel,
            StartsStream = StartsStream ?? other.StartsStream,
            Provenance = secondRank.Outranks(firstRank) ? other.Provenance : Provenance ?? other.Provenance,
            MergedRungs = [..rungs(), ..other.rungs()]
        };

        return EventModelLabelIndex.Carry(merged, this, other);
    }

    private IEnumerable<EventModelProvenance> rungs() => Provenance is { } provenance ? MergedRungs.Append(provenance) : MergedRungs;

    // Hotspots are kept once per origin and text, as the model's merge keeps them.
    private static bool sameHotspot(HotspotDescriptor x, HotspotDescriptor y) => x.Origin == y.Origin && x.Text == y.Text;

    // First-seen order, without repeats.
    private static IReadOnlyList<T> join<T>(IReadOnlyList<T> first, IReadOnlyList<T> second, Func<T, T, bool> same)
    {
        var joined = new List<T>();
        foreach (var item in first.Concat(second))
        {
            if (!joined.Any(x => same(x, item)))
            {
                joined.Add(item);
            }
        }

        return joined;
    }
}
