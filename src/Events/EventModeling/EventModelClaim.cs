using System.Text.Json.Serialization;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Persisted form of a single claim against a property of the event model —
/// the immutable half of the typed
/// <see cref="IEventModelClaim"/>. Carries "who introduced this property, on
/// which surface" without retaining the live <see cref="Events.IEventSet{TContext}"/>
/// handle.
/// </summary>
/// <param name="Provenance">Surface that introduced or refines the property payload.</param>
/// <param name="Value">The property payload encoded as a string.</param>
/// <param name="Source">Optional free-form identifier for the claimant when more than one claim shares the same
/// <see cref="Provenance"/> on a target.</param>
[method: JsonConstructor]
public sealed record EventModelClaim(
    EventModelProvenance Provenance,
    string Value,
    string? Source = null
)
{
    /// <summary>
    /// This overload is for callers that omit the source, and it leaves Source null. With two
    /// public constructors, the JsonConstructor attribute on the primary one tells System.Text.Json
    /// which one to bind. With Source null, Claimant falls back to Provenance.ToString().
    /// </summary>
    public EventModelClaim(EventModelProvenance provenance, string value) : this(provenance, value, null)
    {
    }

    /// <summary>
    /// Stable claimant identifier. Uses <see cref="Source"/> when present;
    /// falls back to the bare <see cref="Provenance"/> value name when the
    /// producer didn't stamp an explicit source.
    /// </summary>
    public string Claimant => Source ?? Provenance.ToString();
}
