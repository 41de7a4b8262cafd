namespace JasperFx.Events.EventModeling;

/// <summary>What fires a slice.</summary>
public enum TriggerKind
{
    /// <summary>A message handler, in process or durable.</summary>
    MessageHandler,

    /// <summary>An inbound HTTP request.</summary>
    Http,

    /// <summary>An inbound gRPC call.</summary>
    Grpc,

    /// <summary>Scheduled work.</summary>
    JobScheduler,

    /// <summary>Something outside the application.</summary>
    External,

    /// <summary>A person, by whatever channel.</summary>
    Human,
}
