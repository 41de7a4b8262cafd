using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
///     Finds the types and members a model labels, and finds them again from the titles a modeller wrote.
/// </summary>
/// <remarks>
///     <para>
///         A label is the title a modeller writes in place of a code name — <c>Order ID</c> for
///         <c>OrderId</c>. This catalogues types, their fields and their enum members together with the
///         labels they carry, whether they come from a model, from a <see cref="Type" /> or from names
///         registered as symbols — <see cref="AddType(string, string, string?)" />,
///         <see cref="AddField(string, string, string?)" />, <see cref="AddMember(string, string, string?)" />.
///     </para>
///     <para>
///         A symbol registered by name folds into the scanned type with the same simple name when exactly
///         one such type exists, and stands on its own otherwise, so it resolves either way.
///     </para>
/// </remarks>
public sealed class EventModelLabelLookup
{
    private readonly Dictionary<string, Entry> _real = new(StringComparer.Ordinal);
    private readonly Dictionary<string, Entry> _declared = new(StringComparer.Ordinal);

    /// <summary>
    ///     A lookup over the labels a model already declares.
    /// </summary>
    public static EventModelLabelLookup For(EventModelDescriptor model) => new EventModelLabelLookup().Add(model);

    /// <summary>
    ///     One type's labels: its own, and each field's and enum member's, keyed by the code's own name.
    /// </summary>
    private sealed class Entry
    {
        public Entry(TypeDescriptor type)
        {
            Type = type;
            Fields = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
            Labels = new HashSet<string>(StringComparer.Ordinal);
            Members = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
        }

        /// <summary>
        ///     What a title can resolve to. A declared one carries an empty
        ///     <see cref="TypeDescriptor.AssemblyName" /> until it folds into the real entry with the same
        ///     simple name.
        /// </summary>
        public TypeDescriptor Type { get; set; }

        public HashSet<string> Labels { get; }

        public Dictionary<string, HashSet<string>> Fields { get; }

        public Dictionary<string, HashSet<string>> Members { get; }

        /// <summary>Registered as a type or as a field's owner — not only as an enum whose members were labelled.</summary>
        public bool Card { get; set; }
    }

    /// <summary>
    ///     Whether any type, field or enum member carries a label — without any, titles resolve by name.
    /// </summary>
    public bool HasLabels => entries().Any(x => x.Labels.Count > 0 || x.Fields.Values.Any(f => f.Count > 0) ||
                                                x.Members.Values.Any(m => m.Count > 0));

    /// <summary>Every type the catalog knows — the board's section browser reads its cards off this.</summary>
    public IReadOnlyList<TypeDescriptor> Types => cards().Select(x => x.Type).ToList();

    /// <summary>Registers every type, field and enum member of a model, whether or not it was ever labelled.</summary>
    /// <remarks>
    ///     Walks the model's types rather than only the lists the model hangs its shapes on. The
    ///     <see cref="EventModelDescriptor.Shapes" /> register afterwards, each with its fields.
    /// </remarks>
    public EventModelLabelLookup Add(EventModelDescriptor model)
    {
        ArgumentNullException.ThrowIfNull(model);

        var collector = new Collector(this);
        // The walk sees the model with its shapes cleared. Each shape is registered below through
        // AddShape, which adds the shape's fields and its fields' enum labels, not just the type.
        EventModelTypeMap.Walk(model with { Shapes = [] }, ref collector);

        foreach (var shape in model.Shapes)
        {
            AddShape(shape);
        }

        return this;
    }

    /// <summary>
    /// This is a struct passed by ref into the walk, so visiting doesn't box it.
    /// </summary>
    private readonly struct Collector(EventModelLabelLookup lookup) : IEventModelTypeVisitor
    {
        public void Visit(TypeDescriptor type, EventModelProvenance rung) => lookup.AddType(type);
    }

    /// <summary>Registers a type, its label and its enum members' labels.</summary>
    public EventModelLabelLookup AddType(TypeDescriptor type)
    {
        ArgumentNullException.ThrowIfNull(type);

        addLabel(entryFor(type, card: true).Labels, type.Label);
        addMemberLabels(type);
        return this;
    }

    /// <summary>Registers a type by name and title — a symbol before the analyser has scanned it.</summary>
    /// <remarks>
    ///     <paramref name="fullName" /> defaults to <paramref name="name" />.
    /// </remarks>
    public EventModelLabelLookup AddType(string name, string label, string? fullName = null)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentException("A type needs a name", nameof(name));
        }

        // The empty assembly name keeps this descriptor declared, keyed by its simple name until a
        // scanned type of that name appears.
        return AddType(new TypeDescriptor(name.Trim(), string.IsNullOrWhiteSpace(fullName) ? name.Trim() : fullName.Trim(), string.Empty) { Label = label });
    }

    /// <summary>Registers a type from a <see cref="Type" /> the code already has — fields, members and all.</summary>
    public EventModelLabelLookup AddType([DynamicallyAccessedMembers(
        DynamicallyAccessedMemberTypes.PublicConstructors
        | DynamicallyAccessedMemberTypes.PublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties)] Type type)
    {
        ArgumentNullException.ThrowIfNull(type);

        var descriptor = TypeDescriptor.For(type);
        AddType(descriptor);

        if (type.IsEnum)
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                // Every public static field of an enum is one of its members. A member with no
                // label is still registered, so it can resolve by name.
                AddMember(descriptor, field.Name, descriptor.MemberLabels?.GetValueOrDefault(field.Name));
            }

            return this;
        }

        // A member without a label of its own falls back to the label on the constructor parameter of the
        // same name, which is where a primary-constructor record carries it.
        var parameters = type.GetConstructors().SelectMany(x => x.GetParameters()).ToList();

        // Indexers are skipped because they have no single value a title could name.
        foreach (var member in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(x => x.GetIndexParameters().Length == 0).Cast<MemberInfo>()
                     .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance)))
        {
            // Parameter names are compared ignoring case, so a camel-cased constructor parameter
            // still lends its label to the property of the same name.
            var label = EventModelLabels.Of(member) ??
                        parameters.Where(x => string.Equals(x.Name, member.Name, StringComparison.OrdinalIgnoreCase))
                            .Select(EventModelLabels.Of).FirstOrDefault(x => x is not null);

            // A field with no label is still registered, so a title can find it by its code name.
            AddField(descriptor, member.Name, label);
        }

        return this;
    }

    /// <summary>Registers a shape and every field it declares.</summary>
    public EventModelLabelLookup AddShape(TypeShapeDescriptor shape)
    {
        ArgumentNullException.ThrowIfNull(shape);

        AddType(shape.Type);

        foreach (var field in shape.Fields)
        {
            AddField(shape.Type, field.Name, field.Label);
            // A field of enum type contributes its enum's member labels. They go on the enum's own
            // entry, which doesn't become a card.
            addMemberLabels(field.Type);
        }

        return this;
    }

    /// <summary>Registers a field and its label on a type.</summary>
    public EventModelLabelLookup AddField(TypeDescriptor type, string member, string? label)
    {
        ArgumentNullException.ThrowIfNull(type);

        if (string.IsNullOrWhiteSpace(member))
        {
            throw new ArgumentException("A field needs a name", nameof(member));
        }

        // Registering a field makes its owner a card, even if the owner was never registered as a
        // type itself.
        addLabel(labelsOf(entryFor(type, card: true).Fields, member), label);
        return this;
    }

    /// <summary>Registers a field and its label against a type's name — a symbol before the analyser has scanned it.</summary>
    public EventModelLabelLookup AddField(string type, string member, string? label)
    {
        if (string.IsNullOrWhiteSpace(type))
        {
            throw new ArgumentException("A field needs its type's name", nameof(type));
        }

        return AddField(new TypeDescriptor(type.Trim(), type.Trim(), string.Empty), member, label);
    }

    /// <summary>Registers an enum member and its label on a type.</summary>
    public EventModelLabelLookup AddMember(TypeDescriptor type, string member, string? label)
    {
        ArgumentNullException.ThrowIfNull(type);

        if (string.IsNullOrWhiteSpace(member))
        {
            throw new ArgumentException("An enum member needs a name", nameof(member));
        }

        // Card is false here, so an enum known only through its members never matches ResolveType
        // and is left out of Types.
        addLabel(labelsOf(entryFor(type, card: false).Members, member), label);
        return this;
    }

    /// <summary>Registers an enum member and its label against a type's name.</summary>
    public EventModelLabelLookup AddMember(string type, string member, string? label)
    {
        if (string.IsNullOrWhiteSpace(type))
        {
            throw new ArgumentException("An enum member needs its enum's name", nameof(type));
        }

        return AddMember(new TypeDescriptor(type.Trim(), type.Trim(), string.Empty), member, label);
    }

    /// <summary>Which types a title names.</summary>
    /// <remarks>
    ///     A label match wins: exact, then regardless of case, then regardless of separators. More than one
    ///     is ambiguous and lists every candidate by full name. Failing a label, the title is compared with
    ///     the types' names, separators and case aside.
    /// </remarks>
    public EventModelTypeMatch ResolveType(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var cards = this.cards();
        var matches = matchLabel(title, cards, x => x.Labels);

        if (matches.Count == 1)
        {
            return new EventModelTypeMatch(title, EventModelTitleResolution.Label, [matches[0].Type]);
        }

        if (matches.Count > 1)
        {
            return new EventModelTypeMatch(title, EventModelTitleResolution.Ambiguous,
                matches.Select(x => x.Type).OrderBy(x => x.FullName, StringComparer.Ordinal).ToList());
        }

        var key = nameKey(title);

        if (key.Length > 0)
        {
            // Matching by name never reports ambiguity. The first card whose name key matches is
            // returned.
            var named = cards.Where(x => nameKey(x.Type.Name) == key).ToList();

            if (named.Count > 0)
            {
                return new EventModelTypeMatch(title, EventModelTitleResolution.Name, [named[0].Type]);
            }
        }

        // The result is Unmatched only if some card carries a type label of its own. Field and
        // member labels don't count here.
        return new EventModelTypeMatch(title,
            cards.Any(x => x.Labels.Count > 0) ? EventModelTitleResolution.Unmatched : EventModelTitleResolution.NotLabelled,
            []);
    }

    /// <summary>Which of <paramref name="type" />'s fields a title names.</summary>
    public EventModelFieldMatch ResolveField(TypeDescriptor type, string title)
    {
        ArgumentNullException.ThrowIfNull(type);
        ArgumentNullException.ThrowIfNull(title);

        var entry = find(type);

        if (entry is null)
        {
            // A type the catalogue doesn't know resolves as NotLabelled, not as an error.
            return new EventModelFieldMatch(type.Name, title, EventModelTitleResolution.NotLabelled, []);
        }

        var candidates = entry.Fields.Select(x => (member: x.Key, labels: x.Value)).ToList();
        var matches = matchLabel(title, candidates, x => x.labels);

        if (matches.Count == 1)
        {
            return new EventModelFieldMatch(entry.Type.Name, title, EventModelTitleResolution.Label, [matches[0].member]);
        }

        if (matches.Count > 1)
        {
            return new EventModelFieldMatch(entry.Type.Name, title, EventModelTitleResolution.Ambiguous,
                matches.Select(x => x.member).OrderBy(x => x, StringComparer.Ordinal).ToList());
        }

        var key = nameKey(title);

        if (key.Length > 0)
        {
            var named = candidates.FirstOrDefault(x => nameKey(x.member) == key);

            // When nothing matches, FirstOrDefault returns a default tuple, whose member is null.
            if (named.member is not null)
            {
                return new EventModelFieldMatch(entry.Type.Name, title, EventModelTitleResolution.Name, [named.member]);
            }
        }

        return new EventModelFieldMatch(entry.Type.Name, title,
            candidates.Any(x => x.labels.Count > 0) ? EventModelTitleResolution.Unmatched : EventModelTitleResolution.NotLabelled, []);
    }

    /// <summary>Which of a type's fields a title names, by the type's simple name.</summary>
    public EventModelFieldMatch ResolveField(string type, string title)
    {
        if (string.IsNullOrWhiteSpace(type))
        {
            throw new ArgumentException("A field needs its type's name", nameof(type));
        }

        // The descriptor has an empty assembly name, so find looks it up by simple name or as a
        // full name.
        return ResolveField(new TypeDescriptor(type.Trim(), type.Trim(), string.Empty), title);
    }

    /// <summary>Which of <paramref name="type" />'s enum members a title names.</summary>
    public EventModelMemberMatch ResolveMember(TypeDescriptor type, string title)
    {
        ArgumentNullException.ThrowIfNull(type);
        ArgumentNullException.ThrowIfNull(title);

        var entry = find(type);

        if (entry is null)
        {
            return new EventModelMemberMatch(type.Name, title, EventModelTitleResolution.NotLabelled, []);
        }

        var candidates = entry.Members.Select(x => (member: x.Key, labels: x.Value)).ToList();
        var matches = matchLabel(title, candidates, x => x.labels);

        if (matches.Count == 1)
        {
            return new EventModelMemberMatch(entry.Type.Name, title, EventModelTitleResolution.Label, [matches[0].member]);
        }

        if (matches.Count > 1)
        {
            return new EventModelMemberMatch(entry.Type.Name, title, EventModelTitleResolution.Ambiguous,
                matches.Select(x => x.member).OrderBy(x => x, StringComparer.Ordinal).ToList());
        }

        var key = nameKey(title);

        if (key.Length > 0)
        {
            var named = candidates.FirstOrDefault(x => nameKey(x.member) == key);

            if (named.member is not null)
            {
                return new EventModelMemberMatch(entry.Type.Name, title, EventModelTitleResolution.Name, [named.member]);
            }
        }

        return new EventModelMemberMatch(entry.Type.Name, title,
            candidates.Any(x => x.labels.Count > 0) ? EventModelTitleResolution.Unmatched : EventModelTitleResolution.NotLabelled, []);
    }

    /// <summary>Which of a type's enum members a title names, by the type's simple name.</summary>
    public EventModelMemberMatch ResolveMember(string type, string title)
    {
        if (string.IsNullOrWhiteSpace(type))
        {
            throw new ArgumentException("An enum member needs its enum's name", nameof(type));
        }

        return ResolveMember(new TypeDescriptor(type.Trim(), type.Trim(), string.Empty), title);
    }

    /// <summary>Names, joined the way a reader reads a list.</summary>
    internal static string Join(IEnumerable<string> names)
    {
        // For example, ["A", "B", "C"] becomes "A, B and C", and ["A"] becomes "A".
        var list = names.ToList();

        return list.Count switch
        {
            0 => string.Empty,
            1 => list[0],
            _ => string.Join(", ", list.Take(list.Count - 1)) + " and " + list[list.Count - 1]
        };
    }

    private void addMemberLabels(TypeDescriptor type)
    {
        if (type.MemberLabels is null || type.MemberLabels.Count == 0)
        {
            return;
        }

        foreach (var (member, label) in type.MemberLabels)
        {
            AddMember(type, member, label);
        }
    }

    private static HashSet<string> labelsOf(Dictionary<string, HashSet<string>> map, string member)
    {
        // Member names are trimmed before use as keys, so " Id" and "Id" share one label set.
        if (!map.TryGetValue(member.Trim(), out var labels))
        {
            labels = new HashSet<string>(StringComparer.Ordinal);
            map[member.Trim()] = labels;
        }

        return labels;
    }

    private Entry entryFor(TypeDescriptor type, bool card)
    {
        // A scanned type is keyed by its full name, a declared one by its simple name.
        var real = !string.IsNullOrEmpty(type.AssemblyName);
        // A descriptor with an empty assembly name is treated as declared. This covers every
        // descriptor built from a name by the string overloads.
        var map = real ? _real : _declared;
        var key = real ? type.FullName : type.Name;

        if (!map.TryGetValue(key, out var entry))
        {
            entry = new Entry(type);
            map[key] = entry;
        }
        else if (string.IsNullOrWhiteSpace(entry.Type.Label) && !string.IsNullOrWhiteSpace(type.Label))
        {
            // A later registration — from the model, or as a symbol — can be the only one carrying the title.
            entry.Type = entry.Type with { Label = type.Label };
        }

        // The flag only ever turns on. A type that has once been registered as a card stays one
        // even if it is later registered only for its enum members.
        entry.Card |= card;
        return entry;
    }

    private Entry? find(TypeDescriptor type)
    {
        // Lookups run over resolved entries, so symbols declared by name are already folded into
        // their scanned types.
        var entries = resolvedEntries();

        // A scanned descriptor is first matched by full name, and only among scanned entries.
        if (!string.IsNullOrEmpty(type.AssemblyName))
        {
            var real = entries.FirstOrDefault(x =>
                !string.IsNullOrEmpty(x.Type.AssemblyName) && string.Equals(x.Type.FullName, type.FullName, StringComparison.Ordinal));

            if (real is not null)
            {
                return real;
            }
        }

        // Otherwise the simple name is used, which is the only key a declared descriptor brings.
        var named = entries.Where(x => string.Equals(x.Type.Name, type.Name, StringComparison.Ordinal)).ToList();

        if (named.Count == 1)
        {
            return named[0];
        }

        // Failing a single simple-name match, a type whose full name is the name asked for, or else a
        // declared type among those sharing the simple name.
        return entries.FirstOrDefault(x => string.Equals(x.Type.FullName, type.Name, StringComparison.Ordinal)) ??
               named.FirstOrDefault(x => string.IsNullOrEmpty(x.Type.AssemblyName));
    }

    /// <summary>Everything the catalog was given, real and declared, before any folding.</summary>
    private IEnumerable<Entry> entries() => _real.Values.Concat(_declared.Values);

    /// <summary>What a title may name — only types registered as cards match.</summary>
    private List<Entry> cards() => resolvedEntries().Where(x => x.Card).ToList();

    /// <summary>
    ///     The catalog as a title resolves against it: a code type keeps its own identity and picks up what
    ///     was declared under the same simple name when no other code type shares that name, and a declared
    ///     name naming no single code type stands on its own.
    /// </summary>
    private List<Entry> resolvedEntries()
    {
        // Folding happens only when exactly one scanned type has the declared simple name. With
        // two or more, the declared entry stays separate, so it can still be found by that name.
        var codeByName = _real.Values.GroupBy(x => x.Type.Name, StringComparer.Ordinal)
            .ToDictionary(x => x.Key, x => x.ToList(), StringComparer.Ordinal);

        var result = new List<Entry>();
        var folded = new Dictionary<Entry, Entry>();

        foreach (var declared in _declared.Values)
        {
            if (codeByName.TryGetValue(declared.Type.Name, out var codes) && codes.Count == 1)
            {
                folded[codes[0]] = combine(folded.GetValueOrDefault(codes[0]) ?? codes[0], declared);
            }
            else
            {
                result.Add(declared);
            }
        }

        // Scanned entries come before standalone declared ones. That is why a first-match lookup
        // by name picks a code type over a declared one.
        result.InsertRange(0, _real.Values.Select(x => folded.GetValueOrDefault(x) ?? x));

        return result;
    }

    /// <summary>Everything one type is known by — its symbol, and whatever its model declared under the same name.</summary>
    private static Entry combine(Entry real, Entry declaration)
    {
        // Combine builds a new Entry, so the stored entries are never changed. The fold is redone
        // on every resolve, and the scanned type keeps its own descriptor and full name.
        var entry = new Entry(real.Type) { Card = real.Card || declaration.Card };

        entry.Labels.UnionWith(real.Labels);
        entry.Labels.UnionWith(declaration.Labels);

        // The scanned type's own label wins. The declared label is used only when the scanned one
        // is blank.
        if (string.IsNullOrWhiteSpace(entry.Type.Label) && !string.IsNullOrWhiteSpace(declaration.Type.Label))
        {
            entry.Type = entry.Type with { Label = declaration.Type.Label };
        }

        foreach (var side in new[] { real, declaration })
        {
            foreach (var (member, labels) in side.Fields)
            {
                labelsOf(entry.Fields, member).UnionWith(labels);
            }

            foreach (var (member, labels) in side.Members)
            {
                labelsOf(entry.Members, member).UnionWith(labels);
            }
        }

        return entry;
    }

    private static List<T> matchLabel<T>(string title, IReadOnlyList<T> candidates, Func<T, HashSet<string>> labels)
    {
        var wanted = normalise(title);

        // A null-free but blank or whitespace-only title never matches a label.
        if (wanted.Length == 0)
        {
            return [];
        }

        // Each stage returns as soon as it finds anything. An exact match therefore hides
        // case-blind and separator-blind matches that would otherwise make the title ambiguous.
        var exact = candidates.Where(x => labels(x).Any(l => string.Equals(normalise(l), wanted, StringComparison.Ordinal))).ToList();

        if (exact.Count > 0)
        {
            return exact;
        }

        var caseBlind = candidates.Where(x => labels(x).Any(l => string.Equals(normalise(l), wanted, StringComparison.OrdinalIgnoreCase))).ToList();

        if (caseBlind.Count > 0)
        {
            return caseBlind;
        }

        // Separator-blind comparison: "order-id", "Order_ID" and "Order ID" all become "ORDERID".
        var key = nameKey(title);

        // A title made only of punctuation has an empty key and matches nothing.
        return key.Length == 0
            ? []
            : candidates.Where(x => labels(x).Any(l => nameKey(l) == key)).ToList();
    }

    private static void addLabel(HashSet<string> labels, string? label)
    {
        // Blank labels are dropped and the rest are trimmed. An unlabelled registration still
        // creates the entry or member.
        if (!string.IsNullOrWhiteSpace(label))
        {
            labels.Add(label.Trim());
        }
    }

    /// <summary>
    ///     How a handwritten title is compared to a registered one: one normalisation, so <c>"Use Address "</c>
    ///     and <c>"Use  Address"</c> are the same label.
    /// </summary>
    /// <remarks>
    ///     The text is trimmed and each run of whitespace, line breaks included, folds to one space.
    /// </remarks>
    private static string normalise(string text)
    {
        // FormC makes a precomposed accent and a letter followed by a combining accent compare
        // equal.
        var normalised = text.Trim().Normalize(NormalizationForm.FormC);
        var builder = new StringBuilder(normalised.Length);
        var pendingSpace = false;

        for (var i = 0; i < normalised.Length; i++)
        {
            var c = normalised[i];

            if (char.IsWhiteSpace(c))
            {
                pendingSpace = true;
            }
            else
            {
                // A space is written only between two non-space runs, so no space appears at
                // either end.
                if (pendingSpace && builder.Length > 0)
                {
                    builder.Append(' ');
                }

                pendingSpace = false;
                builder.Append(c);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    ///     A name with its separators gone and its letters upper-cased, for resolving a title against a
    ///     registered name.
    /// </summary>
    private static string nameKey(string text)
    {
        var builder = new StringBuilder(text.Length);
        var normalised = text.Normalize(NormalizationForm.FormC);

        for (var i = 0; i < normalised.Length; i++)
        {
            var c = normalised[i];

            // Only letters and digits survive. Spaces, hyphens, underscores and punctuation are
            // removed.
            if (char.IsLetterOrDigit(c))
            {
                // The invariant upper-casing gives the same key under any culture.
                builder.Append(char.ToUpperInvariant(c));
            }
        }

        return builder.ToString();
    }
}
