using System.Linq;
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// The event model a selection declared — its name, and every slice with its wiring.
///
/// This is <b>metadata</b>.
/// </summary>
public sealed record EventModelDescriptor
{
    private readonly string _name;
    private readonly IReadOnlyList<EventModelSliceDescriptor> _slices;
    private readonly IReadOnlyList<AggregateDescriptor> _aggregates;
    private readonly IReadOnlyList<DomainAssignmentDescriptor> _domainAssignments;
    private readonly IReadOnlyList<HotspotDescriptor> _hotspots;
    private readonly IReadOnlyList<EventTagDescriptor> _tags;
    private readonly IReadOnlyList<TypeShapeDescriptor> _shapes;

    public EventModelDescriptor(string Name, IReadOnlyList<EventModelSliceDescriptor> Slices)
    {
        _name = Name;
        // Only Slices is guarded against null here. The init setters store whatever they are
        // given, null included.
        _slices = Slices ?? Array.Empty<EventModelSliceDescriptor>();
        _aggregates = Array.Empty<AggregateDescriptor>();
        _domainAssignments = Array.Empty<DomainAssignmentDescriptor>();
        _hotspots = Array.Empty<HotspotDescriptor>();
        _tags = Array.Empty<EventTagDescriptor>();
        _shapes = Array.Empty<TypeShapeDescriptor>();
    }

    /// <summary>The model's name.</summary>
    public string Name
    {
        get => _name;
        init => _name = value;
    }

    /// <summary>Slices in declaration order.</summary>
    public IReadOnlyList<EventModelSliceDescriptor> Slices
    {
        get => _slices;
        init => _slices = value;
    }

    /// <summary>The aggregates the selection declares, merged by type.</summary>
    public IReadOnlyList<AggregateDescriptor> Aggregates
    {
        get => _aggregates;
        init => _aggregates = value;
    }

    /// <summary>The domain assignments the selection declares.</summary>
    public IReadOnlyList<DomainAssignmentDescriptor> DomainAssignments
    {
        get => _domainAssignments;
        init => _domainAssignments = value;
    }

    /// <summary>The hotspots the selection carries.</summary>
    public IReadOnlyList<HotspotDescriptor> Hotspots
    {
        get => _hotspots;
        init => _hotspots = value;
    }

    /// <summary>
    /// The declared shapes of the model's types, merged by type.
    /// </summary>
    public IReadOnlyList<TypeShapeDescriptor> Shapes
    {
        get => _shapes;
        init => _shapes = value;
    }

    /// <summary>
    /// The declared shape of <paramref name="type" />, or <c>null</c> when nothing declared
    /// it.
    /// </summary>
    public TypeShapeDescriptor ShapeOf(TypeDescriptor type) =>
        Shapes.FirstOrDefault(x => EventModelSliceDescriptor.SameType(x.Type, type));

    /// <summary>
    /// The event tags the selection declares, keyed by tag name and merged across
    /// descriptors.
    /// </summary>
    public IReadOnlyList<EventTagDescriptor> Tags
    {
        get => _tags;
        init => _tags = value;
    }

    /// <summary>
    /// The declared tag named <paramref name="tag" />, or <c>null</c>.
    /// </summary>
    public EventTagDescriptor TagNamed(string tag) =>
        Tags.FirstOrDefault(x => string.Equals(x.Name, tag, StringComparison.Ordinal));

    /// <summary>
    /// The full subset-query a boundary slice consults — its own terms, each widened by the
    /// events folded into the reads its tag selects.
    /// </summary>
    /// <remarks>
    /// An empty query, or a term whose reads fold nothing, comes back unchanged.
    /// </remarks>
    public BoundaryQueryDescriptor BoundaryQueryFor(EventModelSliceDescriptor slice)
    {
        ArgumentNullException.ThrowIfNull(slice);

        // An empty query is returned as the same instance. Otherwise a new descriptor is always
        // built, even if nothing was folded.
        var query = slice.BoundaryQuery;
        if (query.IsEmpty)
        {
            return query;
        }

        var terms = new List<BoundaryQueryTerm>();
        foreach (var term in query.Terms)
        {
            // The types are copied so that widening never alters the slice's own term. Original
            // types keep their order, and folded types follow.
            var types = term.EventTypes.ToList();

            // The reads this term's tag selects.
            foreach (var read in slice.Reads.Where(x => string.Equals(x.Tag, term.Tag, StringComparison.Ordinal)))
            {
                foreach (var folded in FoldedEventsOf(read))
                {
                    addType(types, folded);
                }
            }

            terms.Add(term with { EventTypes = types });
        }

        return new BoundaryQueryDescriptor(terms);

        static void addType(List<TypeDescriptor> list, TypeDescriptor type)
        {
            // This dedupes by SameType, so a type already in the term is not added twice. The
            // first occurrence wins.
            if (!list.Any(x => EventModelSliceDescriptor.SameType(x, type)))
            {
                list.Add(type);
            }
        }
    }

    /// <summary>
    /// The event types folded into <paramref name="read" />'s type: the applied events of
    /// every aggregate of that type, and the consumed events of every slice that reads or
    /// projects it.
    ///
    /// Empty when nothing matches the read's type.
    /// </summary>
    public IReadOnlyList<TypeDescriptor> FoldedEventsOf(BoundaryReadDescriptor read)
    {
        ArgumentNullException.ThrowIfNull(read);

        var found = new List<TypeDescriptor>();
        // Aggregates' applied events come first, then each matching slice's consumed events in
        // slice order, deduped by SameType.
        foreach (var aggregate in Aggregates.Where(x => EventModelSliceDescriptor.SameType(x.Type, read.Type)))
        {
            add(aggregate.AppliedEvents);
        }

        foreach (var slice in Slices)
        {
            // A slice counts if the read's type is among either its read models or its
            // projections.
            if (!slice.ReadModelTypes.Any(x => EventModelSliceDescriptor.SameType(x, read.Type))
                && !slice.ProjectionTypes.Any(x => EventModelSliceDescriptor.SameType(x, read.Type)))
            {
                continue;
            }

            add(slice.ConsumedEvents);
        }

        return found;

        void add(IEnumerable<TypeDescriptor> types)
        {
            foreach (var type in types)
            {
                if (!found.Any(x => EventModelSliceDescriptor.SameType(x, type)))
                {
                    found.Add(type);
                }
            }
        }
    }

    /// <summary>
    /// Every incomplete-information hotspot in the selection: one per declared field of a
    /// view's read model, or of an event a slice emits, that none of its sources carries
    /// or maps.
    ///
    /// A field is related when it is mapped from a source that carries the mapped member,
    /// when a source carries a field of its name, or when it is
    /// <see cref="FieldDescriptor.Generated" />.
    /// </summary>
    public IReadOnlyList<HotspotDescriptor> IncompleteInformation =>
        Slices
            .SelectMany(IncompleteInformationFor)
            .ToList();

    /// <summary>
    /// The incomplete-information hotspots for one slice's container — see
    /// <see cref="IncompleteInformation" />.
    /// </summary>
    public IReadOnlyList<HotspotDescriptor> IncompleteInformationFor(EventModelSliceDescriptor slice)
    {
        ArgumentNullException.ThrowIfNull(slice);

        // Only a slice with declared or specified evidence is checked.
        if (!slice.HasRung(EventModelProvenance.Declared) && !slice.HasRung(EventModelProvenance.Specified))
        {
            // A slice with no declared or specified rung yields nothing, even if its shapes have
            // gaps.
            return Array.Empty<HotspotDescriptor>();
        }

        var hotspots = new List<HotspotDescriptor>();

        // A pattern not listed here yields no hotspots. A slice with no pattern is checked as a
        // command.
        switch (slice.Pattern)
        {
            case SlicePattern.View:
            {
                // A view's columns must come from the events it consumes.
                var sources = slice.ConsumedEvents;
                foreach (var readModel in slice.ReadModelTypes)
                {
                    // A read model with no declared shape is skipped rather than reported.
                    var shape = ShapeOf(readModel);
                    if (shape is null)
                    {
                        continue;
                    }

                    foreach (var field in shape.Fields)
                    {
                        // Identity fields are exempt only in views. Emitted events' identity
                        // fields below must still come from a source.
                        if (!field.Generated && !field.Identity && !comesFrom(field, sources))
                        {
                            hotspots.Add(HotspotDescriptor.IncompleteInformation(
                                slice.Name,
                                readModel.Name,
                                field.Name,
                                readModel.Name + "." + field.Name + " comes from none of the events the view consumes"
                                + (sources.Count == 0 ? "" : " (" + string.Join(", ", sources.Select(x => x.Name)) + ")")
                                + ". Map it with Field(\"" + field.Name + "\").From<…>(…), or consume the event that carries it"));
                        }
                    }
                }

                break;
            }

            case null:
            case SlicePattern.Command:
            case SlicePattern.Automation:
            case SlicePattern.Translation:
            {
                // An emitted event's fields must come from the command, the aggregates,
                // the decider model or the consumed events.
                var sources = new List<TypeDescriptor>();
                if (slice.CommandType is { } command)
                {
                    sources.Add(command);
                }

                // Aggregates are added without deduping. The decider model and consumed events are
                // skipped when already present.
                sources.AddRange(slice.AggregateTypes);
                if (slice.DeciderModel is { } decider
                    && !sources.Any(x => EventModelSliceDescriptor.SameType(x, decider)))
                {
                    sources.Add(decider);
                }

                sources.AddRange(slice.ConsumedEvents.Where(
                    c => !sources.Any(x => EventModelSliceDescriptor.SameType(x, c))));

                // With no sources at all, a command-like slice reports nothing. A view with no
                // consumed events works the other way: every non-generated, non-identity field of
                // its declared read models is reported.
                if (sources.Count == 0)
                {
                    break;
                }

                foreach (var emitted in slice.EmittedEvents)
                {
                    var shape = ShapeOf(emitted);
                    if (shape is null)
                    {
                        continue;
                    }

                    foreach (var field in shape.Fields)
                    {
                        if (!field.Generated && !comesFrom(field, sources))
                        {
                            hotspots.Add(HotspotDescriptor.IncompleteInformation(
                                slice.Name,
                                emitted.Name,
                                field.Name,
                                $"{emitted.Name}.{field.Name} comes from neither the command, the aggregate nor a generated value"
                                + $" ({string.Join(", ", sources.Select(x => x.Name))}). Map it with Field(\"{field.Name}\").From<…>(…),"
                                + $" mark it [Generated], or add it to the command"));
                        }
                    }
                }

                break;
            }
        }

        return hotspots;
    }

    private bool comesFrom(FieldDescriptor field, IReadOnlyList<TypeDescriptor> sources)
    {
        if (field.Mapping is { } mapping)
        {
            foreach (var source in sources)
            {
                // A mapping counts when its source is among the sources and either that source has
                // no declared shape, so the mapped member can't be checked, or the shape has the
                // mapped member. For example, Total mapped from OrderPlaced.Amount fails if
                // OrderPlaced's shape lacks Amount. It can still pass below if any source has a
                // field named Total.
                if (EventModelSliceDescriptor.SameType(mapping.Source, source)
                    && (ShapeOf(source) is not { } shape || shape.Find(mapping.Field) is not null))
                {
                    return true;
                }
            }
        }

        // The name match runs even when a mapping exists and failed. A field named like a source
        // field is related regardless of its mapping.
        foreach (var source in sources)
        {
            if (ShapeOf(source)?.Find(field.Name) is not null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The model's links — the connections that are the model's content.
    /// </summary>
    /// <remarks>
    /// Computed rather than carried, like <see cref="IncompleteInformation" />. See
    /// <see cref="EventModelLinks" /> for the rules.
    /// </remarks>
    public IReadOnlyList<EventModelLink> Links => EventModelLinks.Compute(this);

    /// <summary>
    /// This descriptor with every contribution that carries no provenance of its own stamped
    /// with <paramref name="provenance" />.
    ///
    /// Contributions that do carry one are left alone.
    /// </summary>
    public EventModelDescriptor WithProvenance(EventModelProvenance provenance) => this with
    {
        Slices = Slices.Select(x => x.WithProvenance(provenance)).ToList(),
        Aggregates = Aggregates.Select(x => x.Provenance is not null ? x : x with { Provenance = provenance }).ToList(),
        Tags = Tags.Select(x => x.Provenance is not null ? x : x with { Provenance = provenance }).ToList(),
        Shapes = Shapes.Select(x => x.Provenance is not null ? x : x with { Provenance = provenance }).ToList(),
    };

    /// <summary>
    /// The descriptors joined into one model named <paramref name="name" />.
    /// </summary>
    /// <remarks>
    /// Slices join by name, aggregates and shapes by type, tags by name; domain assignments
    /// are made distinct and hotspots are kept once per origin and text. Labels are reconciled
    /// across the whole model by <see cref="EventModelLabelIndex" />: each type carries the label
    /// kept, and each spelling dropped is a hotspot on every slice using the type, or on the
    /// model when no slice does.
    /// </remarks>
    public static EventModelDescriptor Merge(string name, IEnumerable<EventModelDescriptor> descriptors)
    {
        var slices = new List<EventModelSliceDescriptor>();
        var byName = new Dictionary<string, int>(StringComparer.Ordinal);
        var aggregates = new List<AggregateDescriptor>();
        var hotspotKeys = new HashSet<string>(StringComparer.Ordinal);
        var hotspots = new List<HotspotDescriptor>();
        var assignments = new List<DomainAssignmentDescriptor>();
        var declaredAggregates = new List<TypeDescriptor>();
        var tags = new List<EventTagDescriptor>();
        var shapes = new List<TypeShapeDescriptor>();
        var labels = new EventModelLabelIndex();
        foreach (var descriptor in descriptors)
        {
            labels.Collect(descriptor);
            assignments.AddRange(descriptor.DomainAssignments);
            foreach (var tag in descriptor.Tags)
            {
                var at = tags.FindIndex(x => string.Equals(x.Name, tag.Name, StringComparison.Ordinal));
                if (at < 0)
                {
                    tags.Add(tag);
                }
                else
                {
                    tags[at] = mergeTag(tags[at], tag,
                        hotspot => { if (hotspotKeys.Add($"{hotspot.Origin}:{hotspot.Text}")) { hotspots.Add(hotspot); } });
                }
            }

            foreach (var declared in descriptor.Shapes)
            {
                var at = shapes.FindIndex(x => EventModelSliceDescriptor.SameType(x.Type, declared.Type));
                if (at < 0)
                {
                    shapes.Add(declared);
                    continue;
                }

                shapes[at] = shapes[at].Merge(declared,
                    hotspot => { if (hotspotKeys.Add($"{hotspot.Origin}:{hotspot.Text}")) { hotspots.Add(hotspot); } });
            }

            // Only aggregates whose provenance is exactly Declared can host snapshot placement.
            // Merged rank doesn't matter here.
            declaredAggregates.AddRange(descriptor.Aggregates
                .Where(x => x.Provenance == EventModelProvenance.Declared)
                .Select(x => x.Type));

            foreach (var slice in descriptor.Slices)
            {
                // A repeated slice name merges into the first slice's position, so order stays
                // first-seen.
                if (byName.TryGetValue(slice.Name, out var at))
                {
                    slices[at] = slices[at].Merge(slice);
                    continue;
                }

                byName[slice.Name] = slices.Count;
                slices.Add(slice);
            }

            foreach (var declaredAggregate in descriptor.Aggregates)
            {
                var at = aggregates.FindIndex(x => EventModelSliceDescriptor.SameType(x.Type, declaredAggregate.Type));
                if (at < 0)
                {
                    aggregates.Add(declaredAggregate);
                    continue;
                }

                // The same aggregate declared twice: keep the entry whose type carries an
                // assembly name, and reconcile the identity the two declare.
                var first = aggregates[at];
                // When both declarations name the same aggregate, the entry whose type carries an
                // assembly name is kept. A tie keeps the earlier one. Only the identity type and
                // provenance are rewritten on that entry. Every other member comes from the kept
                // entry as it stands.
                var kept = string.IsNullOrEmpty(first.Type.AssemblyName) && !string.IsNullOrEmpty(declaredAggregate.Type.AssemblyName)
                    ? declaredAggregate
                    : first;

                aggregates[at] = mergeIdentity(kept, first, declaredAggregate,
                    hotspot => { if (hotspotKeys.Add($"{hotspot.Origin}:{hotspot.Text}")) { hotspots.Add(hotspot); } });
            }

            foreach (var hotspot in descriptor.Hotspots)
            {
                // Hotspots dedupe on "Origin:Text", ordinal. Disagreements raised while merging
                // this descriptor's tags, shapes and aggregates land before its own hotspots.
                if (hotspotKeys.Add($"{hotspot.Origin}:{hotspot.Text}"))
                {
                    hotspots.Add(hotspot);
                }
            }
        }

        // Assignments are made distinct by the type's default equality, keeping first occurrences.
        var distinctAssignments = assignments.Distinct().ToList();
        // This runs after every descriptor is joined, so host slices are judged with their merged
        // chapters and domains.
        placeSnapshotsOfDeclaredAggregates(slices, declaredAggregates);

        var stamped = labels.Stamp(new EventModelDescriptor(name, slices)
        {
            Aggregates = aggregates,
            DomainAssignments = distinctAssignments,
            Tags = tags,
            Shapes = shapes,
        });
        var placed = stamped.Slices.ToList();
        foreach (var hotspot in labels.PlaceDisagreements(placed))
        {
            if (hotspotKeys.Add($"{hotspot.Origin}:{hotspot.Text}"))
            {
                hotspots.Add(hotspot);
            }
        }

        return stamped with { Slices = placed, Hotspots = hotspots };
    }

    /// <summary>
    /// Join two declared <see cref="EventTagDescriptor" />s of the same name.
    /// Provenance joins by <see cref="EventModelProvenanceRanking.Outranks" />; two
    /// descriptions whose types differ are a <b>disagreement</b>: the stronger one wins and
    /// the disagreement is reported.
    /// </summary>
    private static EventTagDescriptor mergeTag(
        EventTagDescriptor first, EventTagDescriptor second, Action<HotspotDescriptor> disagreement)
    {
        var firstRank = first.Provenance ?? default;
        var secondRank = second.Provenance ?? default;
        var secondStronger = EventModelProvenanceRanking.Outranks(secondRank, firstRank);
        // A missing provenance ranks as the enum's default. When second doesn't outrank first,
        // first's provenance is kept, falling back to second's only if first has none.
        var provenance = secondStronger ? second.Provenance : first.Provenance ?? second.Provenance;

        // The same type seen twice prefers the assembly-qualified one; different types are
        // reported as a disagreement.
        TypeDescriptor type;
        if (first.Type is null || second.Type is null)
        {
            type = first.Type ?? second.Type;
        }
        else if (EventModelSliceDescriptor.SameType(first.Type, second.Type))
        {
            // For an identical type, first is kept only if it has an assembly name. Otherwise
            // second's is taken, even if second also lacks one.
            type = string.IsNullOrEmpty(first.Type.AssemblyName) ? second.Type : first.Type;
        }
        else
        {
            type = secondStronger ? second.Type : first.Type;
            disagreement(TypeDisagreement(EventModelRole.TagType, first.Name, first.Type, firstRank, second.Type, secondRank, secondStronger));
        }

        // The name and every other member come from first.
        return first with
        {
            Type = type,
            InnerType = (secondStronger ? second.InnerType : first.InnerType) ?? first.InnerType ?? second.InnerType,
            Provenance = provenance,
        };
    }

    // A derived view over a declared aggregate that carries no domain or chapter of its
    // own inherits them from the slices that hold that aggregate or start its stream —
    // but only when those slices agree on exactly one domain and chapter.
    private static void placeSnapshotsOfDeclaredAggregates(
        List<EventModelSliceDescriptor> slices,
        List<TypeDescriptor> declaredAggregates)
    {
        if (declaredAggregates.Count == 0)
        {
            return;
        }

        for (var i = 0; i < slices.Count; i++)
        {
            var view = slices[i];
            if (view.Domain is not null || view.Chapter is not null
                || view.Pattern != SlicePattern.View || view.ReadModelTypes.Count == 0)
            {
                continue;
            }

            // Only derived views are placed, and only by their first read model type, which must
            // be a declared aggregate.
            if (view.Provenance != EventModelProvenance.Derived
                || !declaredAggregates.Any(x => EventModelSliceDescriptor.SameType(x, view.ReadModelTypes[0])))
            {
                continue;
            }

            var first = view.ReadModelTypes[0];
            // Hosts are other slices that have a chapter and either hold the aggregate or start
            // its stream. Pairs are made distinct, and a host with no domain counts as its own
            // pair. Two hosts in different chapters leave the view unplaced.
            var hosts = slices
                .Where(x => !ReferenceEquals(x, view) && x.Chapter is not null)
                .Where(x => x.AggregateTypes.Any(t => EventModelSliceDescriptor.SameType(t, first))
                            || (x.StartsStream is { } start && EventModelSliceDescriptor.SameType(start, first)))
                .Select(x => (Chapter: x.Chapter!, x.Domain))
                .Distinct()
                .ToList();

            if (hosts.Count == 1)
            {
                slices[i] = view with { Domain = hosts[0].Domain, Chapter = hosts[0].Chapter };
            }
        }
    }

    // Joins two declarations of the same aggregate: provenance and identity type go to the
    // stronger one, and identity types that differ are reported as a disagreement.
    private static AggregateDescriptor mergeIdentity(
        AggregateDescriptor entry, AggregateDescriptor first, AggregateDescriptor second,
        Action<HotspotDescriptor> disagreement)
    {
        var firstRank = first.Provenance ?? default;
        var secondRank = second.Provenance ?? default;
        var provenance = EventModelProvenanceRanking.Outranks(secondRank, firstRank)
            ? second.Provenance
            : first.Provenance ?? second.Provenance;

        TypeDescriptor identityType;
        if (first.IdentityType is null || second.IdentityType is null)
        {
            identityType = first.IdentityType ?? second.IdentityType;
        }
        else if (EventModelSliceDescriptor.SameType(first.IdentityType, second.IdentityType))
        {
            // The same type observed twice is one observation, not a conflict.
            identityType = EventModelProvenanceRanking.Outranks(secondRank, firstRank) ? second.IdentityType : first.IdentityType;
        }
        else
        {
            // Ties go to first, because second must strictly outrank it to win.
            var firstStronger = !EventModelProvenanceRanking.Outranks(secondRank, firstRank);
            identityType = firstStronger ? first.IdentityType : second.IdentityType;

            // Two descriptions that answer differently are a conflict to surface, keyed by
            // the aggregate they describe.
            disagreement(TypeDisagreement(EventModelRole.AggregateIdentity, entry.Type.Name,
                first.IdentityType, firstRank, second.IdentityType, secondRank, !firstStronger));
        }

        return entry with { IdentityType = identityType, Provenance = provenance };
    }

    /// <summary>
    /// The <see cref="HotspotDescriptor.SourceDisagreement" /> two declarations make when they give
    /// one <paramref name="role" /> different types, its text naming <paramref name="subject" />.
    /// </summary>
    internal static HotspotDescriptor TypeDisagreement(
        EventModelRole role, string subject,
        TypeDescriptor first, EventModelProvenance firstRank,
        TypeDescriptor second, EventModelProvenance secondRank, bool secondStronger)
    {
        // When the two types share a short name, the claims show full names so the report
        // tells them apart.
        var sameName = string.Equals(first.Name, second.Name, StringComparison.Ordinal);
        string display(TypeDescriptor t) =>
            sameName ? t.FullName : t.Name;
        var firstClaim = new EventModelClaim(firstRank, display(first));
        var secondClaim = new EventModelClaim(secondRank, display(second));
        // The stronger claim is always passed first, whichever argument it came from.
        var hotspot = secondStronger
            ? HotspotDescriptor.SourceDisagreement(role, secondClaim, firstClaim)
            : HotspotDescriptor.SourceDisagreement(role, firstClaim, secondClaim);
        var prefix = $"{role}:";
        // This rewrite assumes the hotspot text begins with "<role>:". Those characters are
        // sliced off whatever they are, and "<role> of <subject>:" is put in their place, so
        // the message names what the declarations disagree about.
        return hotspot with { Text = $"{role} of {subject}:{hotspot.Text[prefix.Length..]}" };
    }

    /// <summary>
    /// <paramref name="descriptors" /> partitioned by <see cref="Name" /> in first-seen
    /// order, each group joined by <see cref="Merge" />.
    /// </summary>
    public static IReadOnlyList<EventModelDescriptor> GroupByName(
        IEnumerable<EventModelDescriptor> descriptors)
    {
        var order = new List<string>();
        var byName = new Dictionary<string, List<EventModelDescriptor>>(StringComparer.Ordinal);
        foreach (var descriptor in descriptors)
        {
            // A null name throws here, since Dictionary rejects null keys.
            if (!byName.TryGetValue(descriptor.Name, out var group))
            {
                byName[descriptor.Name] = group = new List<EventModelDescriptor>();
                order.Add(descriptor.Name);
            }

            group.Add(descriptor);
        }

        // Every group goes through Merge, a single descriptor included, so dedupe and snapshot
        // placement apply to all. Grouping is ordinal and case-sensitive.
        return order.Select(name => Merge(name, byName[name])).ToList();
    }

    /// <summary>Deconstructs into <c>(Name, Slices)</c>.</summary>
    public void Deconstruct(out string Name, out IReadOnlyList<EventModelSliceDescriptor> Slices)
    {
        Name = this.Name;
        Slices = this.Slices;
    }
}
