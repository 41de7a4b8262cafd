/*
 * Builds two descriptors of one Shop model, a command slice that emits OrderPlaced and a view
 * slice that consumes it, and merges them into a single model. It then prints the links found
 * between slices, the incomplete-information hotspots, and how a lower-case title resolves to a
 * type. ShapeOf gives each descriptor the fields of its types from their public properties, so the
 * merged model sees the fields of all three records.
 */
using JasperFx.Descriptors;
using JasperFx.Events.EventModeling;

// Two descriptors of one model, as two sources would record it: the ordering code declares the
// command slice, the reporting code the view that reads its event.
var placeOrder = TypeDescriptor.For(typeof(PlaceOrder));
// The one descriptor both slices mention: the command slice emits it and the view consumes it.
// Each printed link names the type it passes through as Via.
var orderPlaced = TypeDescriptor.For(typeof(OrderPlaced));
var orderSummary = TypeDescriptor.For(typeof(OrderSummary));

var ordering = new EventModelDescriptor("Shop",
[
    new EventModelSliceDescriptor("Place order", null, null, placeOrder, TypeDescriptor.For(typeof(PlaceOrderHandler)), [orderPlaced], [], [])
    {
        Provenance = EventModelProvenance.Declared,
    },
])
{
    Shapes = [ShapeOf(typeof(PlaceOrder)), ShapeOf(typeof(OrderPlaced))],
};

var reporting = new EventModelDescriptor("Shop",
[
    new EventModelSliceDescriptor("Order summary", null, null, null, null, [], [orderPlaced], [orderSummary])
    {
        Pattern = SlicePattern.View,
        Provenance = EventModelProvenance.Declared,
    },
])
{
    Shapes = [ShapeOf(typeof(OrderSummary))],
};

// Both descriptors carry the name Shop. The ! relies on Sole yielding a model for this set.
var model = EventModelSetDescriptor.For("shop", [ordering, reporting]).Sole!;

Console.WriteLine("Links:");
foreach (var link in model.Links)
{
    Console.WriteLine($"  {link.FromSlice} -> {link.ToSlice}: {link.Kind} via {link.Via.Name}");
}

Console.WriteLine("Incomplete information:");
foreach (var hotspot in model.IncompleteInformation)
{
    Console.WriteLine($"  {hotspot.SliceName}: {hotspot.Text}");
}

var title = EventModelLabelLookup.For(model).ResolveType("order placed");
Console.WriteLine($"Title \"{title.Title}\" resolves by {title.Resolution} to {title.Type?.FullName}");

// A declared shape: each public property of the type is a field.
static TypeShapeDescriptor ShapeOf(Type type) =>
    new(TypeDescriptor.For(type), type.GetProperties().Select(x => new FieldDescriptor(x.Name, TypeDescriptor.For(x.PropertyType))).ToList());

public sealed record PlaceOrder(Guid OrderId, decimal Amount);

public sealed class PlaceOrderHandler;

[EventModelLabel("Order placed")]
public sealed record OrderPlaced(Guid OrderId, decimal Amount, DateTimeOffset PlacedAt);

public sealed record OrderSummary(Guid OrderId, decimal Amount, string Customer);
