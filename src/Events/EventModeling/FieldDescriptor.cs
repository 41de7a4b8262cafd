using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// One field on a data shape — an event, a model, or a command.
///
/// <para>Cardinality, optionality, identity, classification (<see cref="Tag"/>, <see cref="Pii"/>),
/// and the model-vs-source mapping are model-level semantic — they apply identically across
/// events and commands. The events-only <see cref="EventsFieldDescriptor"/> extension
/// adds <i>past-tense</i> provenance over this base.</para>
/// </summary>
/// <param name="Name">Logical field name as it appears in the data shape.</param>
/// <param name="Type">Structural type descriptor; carries <c>Name</c>, <c>Namespace</c>, <c>ClrType</c>, and generic args so consumers can navigate without re-loading the assembly.</param>
public sealed record FieldDescriptor(string Name, TypeDescriptor Type)
{
    /// <summary>
    /// Single value or collection of values.
    /// </summary>
    public FieldCardinality Cardinality { get; init; }

    /// <summary>
    /// Whether the field is optional. Defaults to <c>false</c>. For collections, this typically tracks
    /// whether the collection itself is allowed to be empty.
    /// </summary>
    public bool Optional { get; init; }

    /// <summary>
    /// Identity flag — for aggregate / model fields, whether this field is the stream id or a
    /// natural key. For commands, whether this field is the natural identity of the intent.
    /// Defaults to <c>false</c>.
    /// </summary>
    public bool Identity { get; init; }

    /// <summary>
    /// Domain classification tag — application archetype like <c>entity</c>,
    /// <c>pair</c>, <c>sentence</c>, <c>percentage</c>, <c>zip_code</c>.
    /// </summary>
    public string? Tag { get; init; }

    /// <summary>
    /// Whether this field's value is computed at the source. Defaults to <c>false</c>.
    /// </summary>
    public bool Generated { get; init; }

    /// <summary>
    /// PII marker — set by the producer on a field whose value carries personally
    /// identifying information (email addresses, ip addresses, etc.).
    /// </summary>
    public bool Pii { get; init; }

    /// <summary>
    /// Where this field lives relative to the datastore model.
    /// On persisted aggregate / model fields the wrapped source is the aggregate-side column or member name;
    /// on <see cref="EventsFieldDescriptor"/> fields the wrapped source is the data-side source key.
    /// </summary>
    public FieldMappingDescriptor? Mapping { get; init; }

    /// <summary>
    /// Human-readable text that travels with the field.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// The title the field carries in place of its code name, or <c>null</c>.
    /// </summary>
    public string? Label { get; init; }

    /// <summary>
    /// The text shows only the name, the type name and the cardinality and optionality markers.
    /// Tag, Identity, Pii, Generated, Mapping and Description are left out, so two fields that
    /// differ only in those flags print the same.
    /// </summary>
    public override string ToString()
    {
        // For example, Name "Tags" with Type.Name "String", Cardinality Many and Optional true
        // gives "Tags: String[]?". A single required field gives "Tags: String".
        return $"{Name}: {Type.Name}{(Cardinality == FieldCardinality.Many ? "[]" : "")}{(Optional ? "?" : "")}";
    }
}

/// <summary>Whether a field holds one value or many.</summary>
public enum FieldCardinality
{
    One,
    Many,
}
