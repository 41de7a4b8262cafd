using System;
using System.Collections.Generic;
using System.Linq;
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// An entry point found during extraction: its trigger kind, the handler type and method, and where it
/// was found.
/// </summary>
public sealed record EventModelEntryPoint(TriggerKind Kind, TypeDescriptor HandlerType, string HandlerMethod, Uri Origin);

/// <summary>
/// Collects the labels carried by the types of a model or of its slices, reconciles them per type, and
/// stamps the reconciled labels back onto the descriptors.
/// </summary>
internal sealed class EventModelLabelIndex : IEventModelTypeVisitor
{
    /// <summary>
    /// Cleared by every observation, so the next read re-merges declarations against everything
    /// seen so far.
    /// </summary>
    private bool _resolved;

    /// <summary>
    /// Whether the index found any label at all to stamp.
    /// </summary>
    public bool IsEmpty => _real.Count == 0 && _declared.Count == 0;

    /// <summary>
    /// The spellings that could not be reconciled, in discovery order, deduplicated.
    /// </summary>
    public IReadOnlyList<HotspotDescriptor> Disagreements
    {
        get
        {
            resolve();
            return _disagreements.Select(x => x.Hotspot).ToList();
        }
    }

    /// <summary>
    /// Surface the spellings the slices could not reconcile, each on every slice that uses the type
    /// (mutates <paramref name="slices"/> in place, skipping a hotspot the slice already holds), and
    /// return the ones no slice carries.
    /// </summary>
    public IReadOnlyList<HotspotDescriptor> PlaceDisagreements(IList<EventModelSliceDescriptor> slices)
    {
        resolve();
        var uncarried = new List<HotspotDescriptor>();
        foreach (var disagreement in _disagreements)
        {
            // Resolved now rather than when recorded: a declaration seen alone may since have
            // gained one real namesake and so points at that type.
            var key = keyOf(disagreement);
            var carried = false;
            for (var i = 0; i < slices.Count; i++)
            {
                var slice = slices[i];
                if (!holds(slice, key)) continue;
                carried = true;

                var hotspot = disagreement.Hotspot;
                // Matching on Origin and Text lets repeated calls leave each slice with one copy.
                if (slice.Hotspots.Any(x => x.Origin == hotspot.Origin && x.Text == hotspot.Text)) continue;
                // The record is replaced in the list rather than edited, so callers see the change
                // through their own list.
                slices[i] = slice with { Hotspots = slice.Hotspots.Append(hotspot).ToList() };
            }
            if (!carried) uncarried.Add(disagreement.Hotspot);
        }
        return uncarried;
    }

    /// <summary>
    /// Feed a whole model through the labeled walk.
    /// </summary>
    public void Collect(EventModelDescriptor model)
    {
        // A class cannot pass this by ref, so the walk gets a local copy of the reference.
        var visitor = this;
        EventModelTypeMap.Walk(model, ref visitor);
    }

    /// <summary>
    /// Feed one slice through the labeled walk. The labels already recorded survive.
    /// </summary>
    public void Collect(EventModelSliceDescriptor slice)
    {
        var visitor = this;
        EventModelTypeMap.Walk(slice, ref visitor);
    }

    void IEventModelTypeVisitor.Visit(TypeDescriptor type, EventModelProvenance rung) => observe(type, rung);

    /// <summary>
    /// Stamp the collected labels onto a whole model. An empty index returns the model unchanged.
    /// </summary>
    public EventModelDescriptor Stamp(EventModelDescriptor model)
    {
        if (IsEmpty) return model;
        resolve();
        return EventModelTypeMap.Map(model, (type, _) => stamp(type));
    }

    /// <summary>
    /// Stamp the collected labels onto one slice. An empty index returns the slice unchanged.
    /// </summary>
    public EventModelSliceDescriptor Stamp(EventModelSliceDescriptor slice)
    {
        if (IsEmpty) return slice;
        resolve();
        return EventModelTypeMap.Map(slice, (type, _) => stamp(type));
    }

    /// <summary>
    /// Carry the labels of two slices onto the slice merged from them. When neither carries a label, the
    /// merged slice is returned unchanged.
    /// </summary>
    public static EventModelSliceDescriptor Carry(EventModelSliceDescriptor merged, EventModelSliceDescriptor first,
        EventModelSliceDescriptor second)
    {
        // Skips building an index when nothing could be stamped.
        if (!HasLabel(first) && !HasLabel(second)) return merged;

        var registry = new EventModelLabelIndex();
        registry.Collect(first);
        registry.Collect(second);
        return registry.Stamp(merged);
    }

    /// <summary>Whether any <see cref="TypeDescriptor.Label"/> survives anywhere in <paramref name="slice"/>.</summary>
    public static bool HasLabel(EventModelSliceDescriptor slice)
    {
        var finder = new LabelFinder();
        EventModelTypeMap.Walk(slice, ref finder);
        return finder.Found;
    }

    /// <summary>
    /// Rung is the provenance used to pick a winner between spellings.
    /// </summary>
    private sealed record Entry(string Label, EventModelProvenance Rung);

    /// <summary>One spelling that could not be reconciled, and the key it was recorded under.</summary>
    private sealed record Disagreement(bool Real, string Id, HotspotDescriptor Hotspot);

    /// <summary>
    /// The label a type should be boxed under, or <c>null</c> when there is none. A declaration asks its
    /// own declared label first, then the label of the only real type sharing its name.
    /// </summary>
    public string LabelOf(TypeDescriptor type)
    {
        resolve();
        if (isDeclaration(type))
        {
            if (_declared.TryGetValue(type.Name, out var declared)) return declared.Label;

            var name = onlyRealTypeNamed(type.Name);
            return name != null && _merged.TryGetValue(name, out var real) ? real.Label : null;
        }

        return _merged.TryGetValue(type.FullName, out var label) ? label.Label : null;
    }

    private void observe(TypeDescriptor type, EventModelProvenance rung)
    {
        // Marked unresolved before anything else, even for an unlabeled type, because a new real
        // name can change which declarations merge.
        _resolved = false;
        if (!isDeclaration(type))
        {
            // Every real type is counted, labeled or not, so a declaration can tell whether its
            // name is unique.
            if (!_realNames.TryGetValue(type.Name, out var names)) _realNames[type.Name] = names = new(StringComparer.Ordinal);
            names.Add(type.FullName);
        }

        if (string.IsNullOrWhiteSpace(type.Label)) return;
        var label = type.Label.Trim();
        // Declarations are keyed by short name, real types by full name.
        if (isDeclaration(type)) add(_declared, real: false, key: type.Name, name: type.Name, label, rung);
        else add(_real, real: true, key: type.FullName, name: type.Name, label, rung);
    }

    private void add(Dictionary<string, Entry> entries, bool real, string key,
        string name, string label, EventModelProvenance rung)
    {
        var candidate = new Entry(label, rung);
        // Real types and declarations alike settle by provenance; between equal provenances the
        // first spelling seen stays.
        entries[key] = entries.TryGetValue(key, out var current)
            ? settle(name, current, candidate, real, key)
            : candidate;
    }

    /// <summary>Greater provenance wins; the same label twice is not a disagreement.</summary>
    private Entry settle(string name, Entry current, Entry candidate, bool real, string id)
    {
        // The same label at a stronger rung still replaces the entry, so a later disagreement
        // cites the stronger provenance.
        var replace = EventModelLabels.WinsOver(candidate.Rung, current.Rung);
        if (string.Equals(current.Label, candidate.Label, StringComparison.Ordinal))
            return replace ? candidate : current;

        var (winner, loser) = replace ? (candidate, current) : (current, candidate);
        disagree(name, winner, loser, real, id);
        return winner;
    }

    /// <summary>
    /// Record a spelling that could not be reconciled, once per key and pair of spellings, as a hotspot
    /// naming both spellings.
    /// </summary>
    private void disagree(string name, Entry winner, Entry loser, bool real, string id)
    {
        // T and N keep a full name apart from an equal declaration name, and \0 keeps the three
        // parts from running together. A reversed winner/loser pair counts as a new entry.
        if (!_disagreementKeys.Add($"{(real ? "T" : "N")}:{id}\0{winner.Label}\0{loser.Label}")) return;
        _disagreements.Add(new Disagreement(real, id, HotspotDescriptor.LabelDisagreement(name, claim(winner), claim(loser))));
    }

    /// <summary>
    /// The lookup key a descriptor resolves to — a declaration resolves to the only real type that shares
    /// its name, when there is one.
    /// </summary>
    private (bool Real, string Id) keyOf(TypeDescriptor type)
    {
        if (isDeclaration(type))
        {
            var name = onlyRealTypeNamed(type.Name);
            return name == null ? (false, type.Name) : (true, name);
        }
        return (true, type.FullName);
    }

    /// <summary>The same resolution for a recorded disagreement, from its own key.</summary>
    private (bool Real, string Id) keyOf(Disagreement disagreement)
    {
        if (!disagreement.Real)
        {
            var name = onlyRealTypeNamed(disagreement.Id);
            return name == null ? (false, disagreement.Id) : (true, name);
        }
        return (true, disagreement.Id);
    }

    private bool holds(EventModelSliceDescriptor slice, (bool Real, string Id) key)
    {
        var finder = new TypeFinder(this, key);
        EventModelTypeMap.Walk(slice, ref finder);
        return finder.Found;
    }

    private static EventModelClaim claim(Entry entry) => new(entry.Rung, EventModelLabels.Quoted(entry.Label));

    private void resolve()
    {
        if (_resolved) return;
        // Each run merges afresh from the real types' own labels, so a name that has since become
        // ambiguous no longer carries its declaration's label. The key set drops repeats.
        _resolved = true;
        _merged = new(_real, StringComparer.Ordinal);

        // A declaration merges into the real type sharing its name, and only when that name is unambiguous:
        // two same-named real types can exist, and the declaration could not say which one it belongs to.
        foreach (var (name, (label, rung)) in _declared)
        {
            var full = onlyRealTypeNamed(name);
            // A declaration replaces the real label only when its provenance wins.
            if (full != null) _merged[full] = _merged.TryGetValue(full, out var current) ? settle(name, current, new(label, rung), real: true, id: full) : new(label, rung);
        }
    }

    /// <summary>
    /// Returns null when no real type or several real types carry the name.
    /// </summary>
    private string onlyRealTypeNamed(string name) =>
        _realNames.TryGetValue(name, out var names) && names.Count == 1
            ? names.First()
            : null;

    private TypeDescriptor stamp(TypeDescriptor type)
    {
        var label = LabelOf(type);
        // When no label resolves, a type is stamped with null, which clears a whitespace-only
        // label. An unchanged label returns the same instance.
        return string.Equals(label, type.Label, StringComparison.Ordinal) ? type : type with { Label = label };
    }

    /// <summary>
    /// A declaration carries no <see cref="TypeDescriptor.AssemblyName"/>.
    /// </summary>
    private static bool isDeclaration(TypeDescriptor type) => string.IsNullOrEmpty(type.AssemblyName);

    private readonly Dictionary<string, Entry> _real = new(StringComparer.Ordinal);
    private Dictionary<string, Entry> _merged = new(StringComparer.Ordinal);
    private readonly Dictionary<string, Entry> _declared = new(StringComparer.Ordinal);
    private readonly Dictionary<string, HashSet<string>> _realNames = new(StringComparer.Ordinal);
    private readonly List<Disagreement> _disagreements = new();
    private readonly HashSet<string> _disagreementKeys = new(StringComparer.Ordinal);

    /// <summary>
    /// A struct visitor goes to the walk by ref, so Found survives it.
    /// </summary>
    private struct LabelFinder : IEventModelTypeVisitor
    {
        public bool Found { get; private set; }

        public void Visit(TypeDescriptor type, EventModelProvenance rung)
        {
            if (!Found && !string.IsNullOrWhiteSpace(type.Label)) Found = true;
        }
    }

    /// <summary>
    /// Whether a slice walks a type that resolves to the given key.
    /// </summary>
    private struct TypeFinder : IEventModelTypeVisitor
    {
        public TypeFinder(EventModelLabelIndex index, (bool Real, string Id) key) { _index = index; _key = key; }

        public bool Found { get; private set; }

        public void Visit(TypeDescriptor type, EventModelProvenance rung)
        {
            if (Found) return;
            // Resolving through keyOf lets a declaration in the slice match a real type's key.
            var (real, id) = _index.keyOf(type);
            if (real == _key.Real && string.Equals(id, _key.Id, StringComparison.Ordinal)) Found = true;
        }

        private readonly EventModelLabelIndex _index;
        private readonly (bool Real, string Id) _key;
    }
}
