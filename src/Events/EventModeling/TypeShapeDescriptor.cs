using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// The declared shape of a type: the fields it carries.
/// </summary>
public sealed record TypeShapeDescriptor(TypeDescriptor Type, IReadOnlyList<FieldDescriptor> Fields)
{
    private IReadOnlyList<FieldDescriptor> _fields = Fields ?? [];

    /// <summary>The fields, in declaration order.</summary>
    public IReadOnlyList<FieldDescriptor> Fields { get => _fields; init => _fields = value ?? []; }

    /// <summary>How strongly the shape is established.</summary>
    public EventModelProvenance? Provenance { get; init; }

    /// <summary>The field named <paramref name="name"/>, or <c>null</c>.</summary>
    public FieldDescriptor? Find(string name) =>
        Fields.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.Ordinal));

    /// <summary>
    /// Join another declaration of the same type. Fields join by name in first-seen order; a field
    /// both declare keeps the stronger provenance's version, ties to the first, and two types for
    /// one field are a <b>disagreement</b>, reported through <paramref name="disagreement"/>.
    /// </summary>
    public TypeShapeDescriptor Merge(TypeShapeDescriptor other, Action<HotspotDescriptor> disagreement)
    {
        ArgumentNullException.ThrowIfNull(other);

        var firstRank = Provenance ?? default;
        var secondRank = other.Provenance ?? default;
        var secondStronger = secondRank.Outranks(firstRank);
        var fields = Fields.ToList();
        foreach (var field in other.Fields)
        {
            var at = fields.FindIndex(x => string.Equals(x.Name, field.Name, StringComparison.Ordinal));
            if (at < 0)
            {
                fields.Add(field);
                continue;
            }

            var first = fields[at];
            if (!EventModelSliceDescriptor.SameType(first.Type, field.Type))
            {
                // Reported as a tag's disagreement is, with the shape and field in place of the role.
                var sameName = string.Equals(first.Type.Name, field.Type.Name, StringComparison.Ordinal);
                string display(TypeDescriptor t) => sameName ? t.FullName : t.Name;
                var firstClaim = new EventModelClaim(firstRank, display(first.Type));
                var secondClaim = new EventModelClaim(secondRank, display(field.Type));
                var hotspot = secondStronger
                    ? HotspotDescriptor.SourceDisagreement(EventModelRole.Fields, secondClaim, firstClaim)
                    : HotspotDescriptor.SourceDisagreement(EventModelRole.Fields, firstClaim, secondClaim);
                var prefix = $"{EventModelRole.Fields}:";
                disagreement(hotspot with { Text = $"{EventModelRole.Fields} of {Type.Name}.{field.Name}:{hotspot.Text[prefix.Length..]}" });
            }

            if (secondStronger)
            {
                fields[at] = field;
            }
        }

        return this with
        {
            Fields = fields,
            Provenance = secondStronger ? other.Provenance : Provenance ?? other.Provenance,
        };
    }
}
