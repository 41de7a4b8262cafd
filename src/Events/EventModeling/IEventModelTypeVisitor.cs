using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Sees each type <see cref="EventModelTypeMap.Walk{TVisitor}(EventModelDescriptor, ref TVisitor)"/> finds in a model.
/// </summary>
internal interface IEventModelTypeVisitor
{
    /// <summary>
    /// One type, with the provenance of the slice, aggregate, tag or shape that holds it.
    /// </summary>
    void Visit(TypeDescriptor type, EventModelProvenance rung);
}
