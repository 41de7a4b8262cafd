namespace JasperFx.Events.EventModeling;

/// <summary>
/// The title a modeller writes in place of a code name — <c>[EventModelLabel("Order ID")]</c> on
/// <c>OrderId</c>. Read by <see cref="EventModelLabels"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Field
                | AttributeTargets.Property | AttributeTargets.Parameter)]
public sealed class EventModelLabelAttribute(string label) : Attribute
{
    /// <summary>The label.</summary>
    public string Label { get; } = label;
}
