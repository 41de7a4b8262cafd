namespace JasperFx.Events.EventModeling;

/// <summary>The kind of a box on an event model.</summary>
public enum EventModelElementKind
{
    Trigger,
    Command,
    Handler,
    Aggregate,
    Event,
    Message,
    Projection,
    ReadModel,
    ExternalSystem,
    Hotspot,
    Screen,
}
