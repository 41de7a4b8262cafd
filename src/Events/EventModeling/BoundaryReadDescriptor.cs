using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// A read a boundary slice makes: the type read, selected by the query term of tag <paramref name="Tag"/>.
/// </summary>
public sealed record BoundaryReadDescriptor(string Tag, TypeDescriptor Type);
