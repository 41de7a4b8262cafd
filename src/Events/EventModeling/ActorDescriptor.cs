using System.Text.Json.Serialization;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// A single actor on a <see cref="WorkflowSliceDescriptor"/>'s
/// Event Model swim lane. The declared actor is the human or
/// service-account with an intention to fire commands inside this
/// workflow slice.
///
/// An actor may be declared on its own, without any required roles:
/// <c>"Customer"</c> is fine as a declared unit even when no roles
/// have been enumerated yet. A null roles list is treated as empty.
/// </summary>
[method: JsonConstructor]
public sealed record ActorDescriptor(
    string Name,
    IReadOnlyList<string>? RequiredRoles)
{
    /// <summary>
    /// Shorthand for an actor declared without roles, such as "Customer".
    /// </summary>
    public ActorDescriptor(string name) : this(name,
        Array.Empty<string>())
    {
    }

    /// <summary>
    /// Null becomes an empty list, so ToString, Equals and GetHashCode read roles without null
    /// checks.
    /// </summary>
    public IReadOnlyList<string> RequiredRoles { get; init; } = RequiredRoles ?? Array.Empty<string>();

    public override string ToString()
    {
        // No roles prints just "Customer"; roles print "Customer [Admin, Billing]".
        return RequiredRoles.Count == 0
            ? Name
            : $"{Name} [{string.Join(", ", RequiredRoles)}]";
    }

    /// <summary>
    ///     Structural equality override. Roles compare as an ordered
    ///     sequence under <see cref="StringComparer.Ordinal"/> — two
    ///     actors are equal iff their name matches case-sensitively and
    ///     their role lists match element-by-element.
    /// </summary>
    public bool Equals(ActorDescriptor? other)
    {
        // Role order matters: [A, B] and [B, A] are different actors.
        return other is not null
               && Name == other.Name
               && RequiredRoles.SequenceEqual(
                   other.RequiredRoles,
                   StringComparer.Ordinal);
    }

    /// <summary>
    /// Roles are hashed in order with the same ordinal comparer Equals uses, so equal actors hash
    /// alike.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(Name);
        foreach (var role in RequiredRoles)
        {
            hash.Add(role, StringComparer.Ordinal);
        }

        return hash.ToHashCode();
    }
}
