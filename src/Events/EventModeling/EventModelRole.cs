namespace JasperFx.Events.EventModeling;

/// <summary>The role on a slice's card that a claim or hotspot is about.</summary>
public enum EventModelRole
{
    HandlerType,
    Fields,
    RejectionReasons,
    TagType,
    AggregateIdentity,
    AggregateTypes,
    StartsStream,
    DeciderModel,
    Pattern,
    TriggerLabel,
    TriggerKind,
}
