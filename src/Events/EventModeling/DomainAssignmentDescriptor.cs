namespace JasperFx.Events.EventModeling;

/// <summary>
/// The domain the types of a namespace belong to.
/// </summary>
public sealed record DomainAssignmentDescriptor(string Namespace, string Domain);
