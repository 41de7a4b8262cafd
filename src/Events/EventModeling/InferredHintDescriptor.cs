using System.Text.Json.Serialization;
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// One thing the seams imply about a slice: a word, the
/// role it points at, and optionally the type it reads. The clause is what
/// implies the hint, so the hint is never fact; the clause says who that is,
/// and a declaration never waits on it.
/// </summary>
/// <remarks>
/// Type-bearing: a message seam and a type seam are
/// the same place written two ways, so the reader carries both and a test of
/// the model that typed a hint wants a type cannot be answered by a string.
/// A negative answer promotes the hint to a hotspot.
/// </remarks>
public sealed record InferredHintDescriptor(
    EventModelRole Role,
    string Value)
{
    /// <summary>
    /// The type the hint reads, or <c>null</c> when it reads no place at all:
    /// an aggregate inferred from placement, or a pattern inferred from a
    /// name, where there is nothing to type.
    /// </summary>
    public TypeDescriptor? Type { get; init; }

    /// <summary>The verb a declaration of this role uses.</summary>
    [JsonIgnore]
    public string Verb => Role switch
    {
        EventModelRole.AggregateTypes => "Against",
        EventModelRole.StartsStream => "StartsStream",
        EventModelRole.DeciderModel => "Decides",
        EventModelRole.Pattern => "Pattern",
        EventModelRole.TriggerLabel or EventModelRole.TriggerKind => "TriggeredBy",
        _ => Role.ToString()
    };

    /// <summary>
    /// Whether <paramref name="other"/> is the same hint, where hints are
    /// reconciled: the role must match, and a hint that reads a type is the
    /// same as another that reads no place — an inference makes no claim to
    /// contradict — while two types that each say something are the same only
    /// when they are the same place.
    /// </summary>
    public bool SameHint(InferredHintDescriptor other)
    {
        // A null hint throws rather than counting as "not the same".
        ArgumentNullException.ThrowIfNull(other);

        // Different roles never match, whatever the value or type.
        if (Role != other.Role)
        {
            return false;
        }

        // When either side reads no type, the values alone decide, compared ordinally: "Order" and
        // "order" are different hints.
        if (Type == null || other.Type == null)
        {
            return string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        // Both sides carry a type, so the values are ignored and only the types decide.
        return EventModelSliceDescriptor.SameType(Type, other.Type);
    }

    /// <summary>The hint as its declaration reads: the verb, then the value.</summary>
    public override string ToString() => Verb + " " + Value;
}
