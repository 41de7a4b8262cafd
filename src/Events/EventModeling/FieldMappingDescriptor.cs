using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Where a field's value comes from: the member <paramref name="Field"/> of <paramref name="Source"/>.
/// </summary>
public sealed record FieldMappingDescriptor(TypeDescriptor Source, string Field);
