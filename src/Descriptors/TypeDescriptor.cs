using JasperFx.Events.EventModeling;

namespace JasperFx.Descriptors;

/// <summary>
/// A type as the model names it: its simple name, its full name and the simple name of its
/// assembly. An empty <see cref="AssemblyName"/> marks a declaration — a type named before any
/// scan found it.
/// </summary>
public sealed record TypeDescriptor(string Name, string FullName, string AssemblyName)
{
    /// <summary>The title the type carries in place of its code name, or <c>null</c>.</summary>
    public string? Label { get; init; }

    /// <summary>The labels an enum's members carry, keyed by member name, or <c>null</c>.</summary>
    public IReadOnlyDictionary<string, string>? MemberLabels { get; init; }

    /// <summary>
    /// The descriptor of a CLR type, with the labels it and its enum members declare.
    /// </summary>
    public static TypeDescriptor For(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);

        // A generic parameter or an open generic has no full name, so the name stands in for it.
        return new TypeDescriptor(type.Name, type.FullName ?? type.Name, type.Assembly.GetName().Name ?? string.Empty)
        {
            Label = EventModelLabels.Of(type),
            MemberLabels = EventModelLabels.OfMembers(type)
        };
    }
}
