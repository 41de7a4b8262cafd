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

            if (!EventModelSliceDescriptor.SameType(fields[at].Type, field.Type))
            {
                disagreement(EventModelDescriptor.TypeDisagreement(EventModelRole.Fields, Type.Name + "." + field.Name,
                    fields[at].Type, firstRank, field.Type, secondRank, secondStronger));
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
