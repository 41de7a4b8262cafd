namespace JasperFx.Events.EventModeling;

/// <summary>
/// The EventModeling per-kind default color palette: white for Trigger and Screen, #5B9BD5 for
/// Command/Handler/Message, #FFF2A8 for Aggregate, #F5A623 for Event, #7ED321 for Projection/ReadModel,
/// #F8BBD0 for External System, #E91E63 for Hotspot, and #CCCCCC for any other kind.
/// </summary>
public static class EventModelPalette
{
    /// <summary>
    /// The default fill for a box of the given kind, as an uppercase <c>#RRGGBB</c>.
    /// </summary>
    public static string ColorFor(EventModelElementKind kind)
    {
        // Trigger and Screen share one fill, as do Command, Handler and Message, and Projection
        // and ReadModel. Any kind without an arm gets #CCCCCC, including an undefined value cast
        // to the enum.
        return kind switch
        {
            EventModelElementKind.Trigger => "#FFFFFF",
            EventModelElementKind.Command => "#5B9BD5",
            EventModelElementKind.Handler => "#5B9BD5",
            EventModelElementKind.Aggregate => "#FFF2A8",
            EventModelElementKind.Event => "#F5A623",
            EventModelElementKind.Message => "#5B9BD5",
            EventModelElementKind.Projection => "#7ED321",
            EventModelElementKind.ReadModel => "#7ED321",
            EventModelElementKind.ExternalSystem => "#F8BBD0",
            EventModelElementKind.Hotspot => "#E91E63",
            EventModelElementKind.Screen => "#FFFFFF",
            _ => "#CCCCCC"
        };
    }
}
