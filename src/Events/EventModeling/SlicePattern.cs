namespace JasperFx.Events.EventModeling;

/// <summary>The event-modelling pattern a slice follows.</summary>
public enum SlicePattern
{
    /// <summary>A command changes state.</summary>
    Command,

    /// <summary>A view projects events into a read model.</summary>
    View,

    /// <summary>An automation reacts to what happened.</summary>
    Automation,

    /// <summary>A translation turns outside facts into events.</summary>
    Translation,
}
