using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
///     A specification as it exists in code, recorded by its type identity together with
///     its command type, grouping, resolved types, body and rule.
/// </summary>
public sealed record SpecificationBindingDescriptor
{
    /// <summary>Records a specification by its type identity ("Assembly:Full.Type").</summary>
    [JsonConstructor]
    public SpecificationBindingDescriptor(string Identity)
    {
        // As the JsonConstructor this takes only Identity. System.Text.Json fills the other
        // members through their init setters.
        this.Identity = Identity;
        // ResolvedTypes starts as an empty array rather than null, so a specification recorded
        // without resolved types still yields an empty list.
        ResolvedTypes = Array.Empty<TypeDescriptor>();
    }

    /// <summary>The stable identity the specification is indexed by.</summary>
    public string Identity { get; init; }

    /// <summary>The bound command type — the message that enters the slice under test.</summary>
    public TypeDescriptor? CommandType { get; init; }

    /// <summary>The domain the specification belongs to, if any (<c>AsPartOfDomain</c>).</summary>
    public string? Domain { get; init; }

    /// <summary>
    ///     The namespace the specification belongs to, if any
    ///     (<c>AsPartOfNamespace</c>) — orthogonal to the domain grouping.
    /// </summary>
    public string? Namespace { get; init; }

    /// <summary>The slice the specification belongs to, if any (<c>AsPartOfSlice</c>).</summary>
    public string? SliceName { get; init; }

    /// <summary>
    /// Assigned in the constructor, so it holds the empty array until an initializer replaces it.
    /// </summary>
    private IReadOnlyList<TypeDescriptor> _resolvedTypes;

    /// <summary>
    ///     The types the specification resolved, so a run can describe exactly the types it
    ///     needs. Empty unless set.
    /// </summary>
    public IReadOnlyList<TypeDescriptor> ResolvedTypes
    {
        get => _resolvedTypes;
        init => _resolvedTypes = value;
    }

    /// <summary>
    ///     What the specification puts on display — the inputs of its Given and When
    ///     actions, the values of its Then verbs, and anything marked to be displayed.
    /// </summary>
    public SpecificationBody? Body { get; init; }

    /// <summary>
    ///     The business rule the specification is an example of, if any. The rules the
    ///     specifications of one system illustrate aggregate into the system's Example
    ///     Mapping descriptor.
    /// </summary>
    public string? Rule { get; init; }

    /// <summary>
    /// Deconstructs to Identity alone, matching the single constructor parameter.
    /// </summary>
    public void Deconstruct(out string Identity)
    {
        Identity = this.Identity;
    }
}
