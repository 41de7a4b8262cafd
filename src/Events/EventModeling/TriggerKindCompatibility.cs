namespace JasperFx.Events.EventModeling;

/// <summary>
/// Kind compatibility between covering requirements.
/// </summary>
public static class TriggerKindCompatibility
{
    /// <summary>
    /// Whether a requirement of this trigger kind may stand for one that a
    /// human triggers. Http, Grpc and MessageHandler qualify.
    /// </summary>
    public static bool CanBeHumanTriggered(this TriggerKind kind)
    {
        return kind is TriggerKind.Http or TriggerKind.Grpc
            or TriggerKind.MessageHandler;
    }

    /// <summary>
    /// Whether a requirement of this trigger kind can be covered by one
    /// of the other: the kinds are equal, or one is Human and the other
    /// can be human-triggered.
    /// </summary>
    public static bool IsCompatibleWith(this TriggerKind kind, TriggerKind other)
    {
        // Symmetric: swapping the arguments never changes the result. Two different
        // human-triggerable kinds, such as Http and Grpc, are not compatible here. Only Human
        // bridges them.
        return kind == other || SplitsWhoFromHow(kind, other);
    }

    // A Human requirement and one of a kind that can be human-triggered
    // cover each other, in either order.
    internal static bool SplitsWhoFromHow(TriggerKind kind, TriggerKind other)
    {
        return (kind == TriggerKind.Human && other.CanBeHumanTriggered())
               || (other == TriggerKind.Human && kind.CanBeHumanTriggered());
    }

    internal static bool AreHttpAndMessageHandler(TriggerKind kind, TriggerKind other)
    {
        // Order-insensitive like SplitsWhoFromHow. Equal kinds give false, so (Http, Http) is
        // false.
        return (kind == TriggerKind.Http && other == TriggerKind.MessageHandler)
               || (kind == TriggerKind.MessageHandler && other == TriggerKind.Http);
    }
}
