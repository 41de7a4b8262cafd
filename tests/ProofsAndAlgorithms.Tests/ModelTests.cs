/*
 * Exercises how event model descriptors combine and what they derive. Folding descriptors or
 * slices that share a name unions their lists and, where sources disagree, keeps the stronger
 * claim and records the loser as a hotspot. A model also derives folded events for boundary reads,
 * fields with no source, links between slices, and provenance stamps. Handler relationships turn
 * into slices that a model then links. Most tests build slices through the command and view
 * helpers so that only the members under test differ.
 */
using JasperFx.Descriptors;
using JasperFx.Events.EventModeling;
using static ProofsAndAlgorithms.Tests.Types;

namespace ProofsAndAlgorithms.Tests;

public class ModelTests
{
    /// <summary>
    /// Hand-built descriptors for primitive types; guid and text serve as competing claims for one
    /// identity, tag or field type.
    /// </summary>
    private static readonly TypeDescriptor guid = new("Guid", "System.Guid", "System.Private.CoreLib");
    private static readonly TypeDescriptor text = new("String", "System.String", "System.Private.CoreLib");
    private static readonly TypeDescriptor money = new("Decimal", "System.Decimal", "System.Private.CoreLib");
    /// <summary>
    /// Domain types shared by the tests, used as triggers, emitted or consumed events, aggregates
    /// and read models.
    /// </summary>
    private static readonly TypeDescriptor placeOrder = Scanned("PlaceOrder");
    private static readonly TypeDescriptor orderPlaced = Scanned("OrderPlaced");
    private static readonly TypeDescriptor orderPriced = Scanned("OrderPriced");
    private static readonly TypeDescriptor order = Scanned("Order");
    private static readonly TypeDescriptor orderSummary = Scanned("OrderSummary");

    /// <summary>
    /// Builds a slice triggered by PlaceOrder with the given handler and emitted events, and with
    /// the second and third positional arguments, consumed events and read models left empty.
    /// </summary>
    private static EventModelSliceDescriptor command(string name, TypeDescriptor? handler, params TypeDescriptor[] emitted) =>
        new(name, null, null, placeOrder, handler, emitted, [], []);

    /// <summary>
    /// Builds a slice with no trigger or handler that consumes the given events and produces one
    /// read model, marked as a View.
    /// </summary>
    private static EventModelSliceDescriptor view(string name, TypeDescriptor readModel, params TypeDescriptor[] consumed) =>
        new(name, null, null, null, null, [], consumed, [readModel]) { Pattern = SlicePattern.View };

    [Fact]
    public void Descriptors_of_one_name_merge_slices_aggregates_tags_shapes_and_hotspots()
    {
        var handler = Scanned("OrderHandler");
        // Declared source: Guid identity, Guid tag and Guid OrderId field; the second source
        // claims String for each of these under Derived provenance.
        var first = new EventModelDescriptor("Shop", [command("Place order", handler, orderPlaced) with { Provenance = EventModelProvenance.Declared }])
        {
            Aggregates = [new AggregateDescriptor(order, AggregateKind.Aggregate, [orderPlaced]) { IdentityType = guid, Provenance = EventModelProvenance.Declared }],
            Tags = [new EventTagDescriptor("order", guid) { Provenance = EventModelProvenance.Declared }],
            Shapes = [new TypeShapeDescriptor(orderPlaced, [new FieldDescriptor("OrderId", guid)]) { Provenance = EventModelProvenance.Declared }],
            Hotspots = [HotspotDescriptor.Prose("Who pays?")],
            DomainAssignments = [new DomainAssignmentDescriptor("Shop", "Sales")],
        };
        var second = new EventModelDescriptor("Shop",
        [
            command("Place order", handler, orderPlaced, orderPriced) with { Provenance = EventModelProvenance.Derived, Context = "Sales" },
            view("Orders", orderSummary, orderPlaced),
        ])
        {
            Aggregates = [new AggregateDescriptor(order, AggregateKind.Aggregate, []) { IdentityType = text, Provenance = EventModelProvenance.Derived }],
            Tags = [new EventTagDescriptor("order", text) { Provenance = EventModelProvenance.Derived }],
            Shapes = [new TypeShapeDescriptor(orderPlaced, [new FieldDescriptor("OrderId", text), new FieldDescriptor("Total", money)]) { Provenance = EventModelProvenance.Derived }],
            Hotspots = [HotspotDescriptor.Prose("Who pays?")],
            DomainAssignments = [new DomainAssignmentDescriptor("Shop", "Sales")],
        };

        // Billing sits between the two Shop descriptors, yet the result keeps first-appearance
        // order and folds both Shop descriptors into one.
        var models = EventModelDescriptor.GroupByName([first, new EventModelDescriptor("Billing", []), second]);

        Assert.Equal(["Shop", "Billing"], models.Select(x => x.Name));
        var shop = models[0];
        Assert.Equal(["Place order", "Orders"], shop.Slices.Select(x => x.Name));
        var placed = shop.Slices[0];
        // Emitted lists are unioned in order: the first slice's OrderPlaced, then the second's new
        // OrderPriced.
        Assert.Equal([orderPlaced, orderPriced], placed.EmittedEvents);
        // The Derived claims win here, and the folded slice carries the Derived provenance and the
        // Context that only the second source supplied.
        Assert.Equal((EventModelProvenance.Derived, "Sales"), (placed.Provenance, placed.Context));
        Assert.Equal(text, shop.Aggregates.Single().IdentityType);
        Assert.Equal(text, shop.TagNamed("order")!.Type);
        // Shape fields are unioned as well: OrderId takes the winning String type and Total is
        // added from the second source.
        Assert.Equal(["OrderId: String", "Total: Decimal"], shop.ShapeOf(orderPlaced)!.Fields.Select(x => x.ToString()));
        Assert.Single(shop.DomainAssignments);
        // The identical prose hotspot and domain assignment appear once; after them comes one
        // hotspot per disputed value, in the form "member of subject: winner claims X; loser
        // claims Y".
        Assert.Equal(
        [
            "Who pays?",
            "TagType of order: Derived claims String; Declared claims Guid",
            "Fields of OrderPlaced.OrderId: Derived claims String; Declared claims Guid",
            "AggregateIdentity of Order: Derived claims String; Declared claims Guid",
        ], shop.Hotspots.Select(x => x.Text));
    }

    [Fact]
    public void Slices_with_different_handlers_are_kept_apart_with_a_collision()
    {
        var kept = command("Place order", Scanned("OrderHandler"), orderPlaced) with { Provenance = EventModelProvenance.Declared };
        var dropped = command("Place order", Scanned("LegacyHandler"), orderPriced) with { Provenance = EventModelProvenance.Observed };

        // The two slices share a name but not a handler, so they are not folded: the receiver
        // keeps only its own events and gains one SliceCollision hotspot naming both handlers.
        var merged = kept.Merge(dropped);

        Assert.Equal([orderPlaced], merged.EmittedEvents);
        var collision = Assert.Single(merged.Hotspots);
        Assert.Equal(HotspotOrigin.SliceCollision, collision.Origin);
        Assert.Equal("One source describes two slices named 'Place order' with different handlers — kept Shop.OrderHandler, " +
                     "not folded: Shop.LegacyHandler. Give each its own name, e.g. by declaring its Domain.", collision.Text);
        // The losing claim carries the dropped slice's Observed provenance and its handler's full
        // name.
        Assert.Equal(new EventModelClaim(EventModelProvenance.Observed, "Shop.LegacyHandler"), collision.LosingClaim);
        // Merging the same dropped slice again does not add a second collision hotspot.
        Assert.Single(merged.Merge(dropped).Hotspots);
    }

    [Fact]
    public void Folded_slices_join_lists_without_repeats_and_keep_the_first_value_of_each_member()
    {
        var read = new BoundaryReadDescriptor("order", order);
        var first = command("Place order", null, orderPlaced) with
        {
            Reads = [read], Hotspots = [HotspotDescriptor.Prose("Who pays?")], Domain = "Sales",
        };
        // The second slice differs in context, trigger, handler, domain and pattern, and names
        // OrderPlaced and Order through Declared descriptors rather than Scanned ones.
        var second = new EventModelSliceDescriptor("Place order", "Checkout", null, Scanned("Checkout"), Scanned("OrderHandler"),
            [Declared("OrderPlaced"), orderPriced], [], [])
        {
            Reads = [read with { Type = Declared("Order") }], Hotspots = [HotspotDescriptor.Prose("Who pays?")], Domain = "Billing",
            Pattern = SlicePattern.Automation, Provenance = EventModelProvenance.Specified,
        };

        var merged = first.Merge(second);

        // The test expects the Declared OrderPlaced and the read retyped to a Declared Order to
        // count as repeats of the Scanned ones, so neither list grows from them.
        Assert.Equal([orderPlaced, orderPriced], merged.EmittedEvents);
        Assert.Equal([read], merged.Reads);
        Assert.Single(merged.Hotspots);
        // Members the first slice leaves null (Handler, Context, Pattern) are filled from the
        // second, while those it sets (Trigger, Domain) keep the first value.
        Assert.Equal((placeOrder, "OrderHandler", "Checkout", "Sales", SlicePattern.Automation),
            (merged.Trigger!, merged.Handler!.Name, merged.Context!, merged.Domain!, merged.Pattern!.Value));
        // The first slice carries no provenance, so the second's Specified is taken.
        Assert.Equal(EventModelProvenance.Specified, merged.Provenance);
        Assert.Null(merged.CommandType);
        // The PlaceOrder trigger is reported as TriggerType even though CommandType stays null.
        Assert.Equal(placeOrder, merged.TriggerType);
    }

    [Fact]
    public void A_merged_slice_carries_the_label_the_stronger_source_gave_a_type()
    {
        var declared = new EventModelDescriptor("Shop",
            [command("Place order", null, Declared("OrderPlaced", "Order placed")) with { Provenance = EventModelProvenance.Declared }]);
        var derived = new EventModelDescriptor("Shop",
            [command("Place order", null, Declared("OrderPlaced", "Order was placed")) with { Provenance = EventModelProvenance.Derived }]);

        // Both sources emit the same type under different labels; the merged event takes the label
        // the Derived source gave it.
        var merged = EventModelDescriptor.Merge("Shop", [declared, derived]);

        Assert.Equal("Order was placed", merged.Slices.Single().EmittedEvents.Single().Label);
        // A label lookup built from the merged model resolves that winning label back to the type.
        Assert.Equal("OrderPlaced", EventModelLabelLookup.For(merged).ResolveType("Order was placed").Type!.Name);
    }

    [Fact]
    public void A_derived_view_of_a_declared_aggregate_takes_the_place_its_hosts_agree_on()
    {
        var aggregate = new AggregateDescriptor(order, AggregateKind.Aggregate, [orderPlaced]) { Provenance = EventModelProvenance.Declared };
        var host = command("Place order", null, orderPlaced) with { AggregateTypes = [order], Chapter = "Ordering", Domain = "Sales" };
        var snapshot = view("Order snapshot", order, orderPlaced) with { Provenance = EventModelProvenance.Derived };

        // The Derived view's read model is the declared Order aggregate, so it takes the Domain
        // and Chapter of the only slice hosting that aggregate.
        var placed = EventModelDescriptor.Merge("Shop", [new EventModelDescriptor("Shop", [host, snapshot]) { Aggregates = [aggregate] }]);
        Assert.Equal(("Sales", "Ordering"), (placed.Slices[1].Domain, placed.Slices[1].Chapter));

        // A slice that starts Order's stream under another chapter makes the hosts disagree, and
        // the test expects no chapter to be inferred then.
        var starter = new EventModelSliceDescriptor("Open order", null, null, null, null, [], [], []) { StartsStream = order, Chapter = "Opening" };
        var torn = EventModelDescriptor.Merge("Shop", [new EventModelDescriptor("Shop", [host, snapshot, starter]) { Aggregates = [aggregate] }]);
        Assert.Null(torn.Slices[1].Chapter);

        // Once the view itself is Declared, nothing is inferred for it, even with a single
        // agreeing host.
        var declaredView = EventModelDescriptor.Merge("Shop",
            [new EventModelDescriptor("Shop", [host, snapshot with { Provenance = EventModelProvenance.Declared }]) { Aggregates = [aggregate] }]);
        Assert.Null(declaredView.Slices[1].Chapter);
    }

    [Fact]
    public void A_set_finds_its_models_and_discloses_a_collapse()
    {
        // Two descriptors share the name Ordering, so the set is ambiguous and has no sole model.
        var set = EventModelSetDescriptor.For("shop-service",
        [
            new EventModelDescriptor("Ordering", [command("Place order", null, orderPlaced)]),
            new EventModelDescriptor("Shipping", [view("Shipments", orderSummary, orderPlaced)]) { Hotspots = [HotspotDescriptor.Prose("Which carrier?")] },
            new EventModelDescriptor("Ordering", [command("Cancel order", null)]),
        ]);

        Assert.True(set.IsAmbiguous);
        Assert.Null(set.Sole);
        // Find folds same-named models in order and matches names case-sensitively.
        Assert.Equal(["Place order", "Cancel order"], set.Find("Ordering")!.Slices.Select(x => x.Name));
        Assert.Null(set.Find("ordering"));

        // Collapse merges every slice under the set's name (2 from Ordering plus 1 from Shipping
        // gives 3), keeps existing hotspots first, and appends a ModelCollapse hotspot listing the
        // distinct model names.
        var collapsed = set.Collapse();
        Assert.Equal(("shop-service", 3), (collapsed.Name, collapsed.Slices.Count));
        Assert.Equal(HotspotDescriptor.ModelCollapse("shop-service", ["Ordering", "Shipping"]), collapsed.Hotspots[^1]);
        Assert.Equal("Which carrier?", collapsed.Hotspots[0].Text);

        // With one model, the set is unambiguous, Sole returns it, and collapsing it under another
        // name adds no hotspot.
        var single = EventModelSetDescriptor.For("shop-service", [new EventModelDescriptor("Ordering", [])]);
        Assert.False(single.IsAmbiguous);
        Assert.Equal("Ordering", single.Sole!.Name);
        Assert.Empty(single.Collapse("Everything").Hotspots);
    }

    [Fact]
    public void A_boundary_query_is_widened_by_the_events_folded_into_its_reads()
    {
        var shipped = Scanned("OrderShipped");
        var cancelled = Scanned("OrderCancelled");
        var boundary = command("Ship order", null, shipped) with
        {
            Reads = [new BoundaryReadDescriptor("order", order), new BoundaryReadDescriptor("customer", orderSummary)],
            BoundaryQuery = new BoundaryQueryDescriptor([new BoundaryQueryTerm("order", "OrderId", [shipped]), new BoundaryQueryTerm("region", null, null)]),
        };
        var model = new EventModelDescriptor("Shop", [boundary, view("Orders", order, cancelled, orderPlaced)])
        {
            Aggregates = [new AggregateDescriptor(order, AggregateKind.State, [orderPlaced, shipped])],
        };

        // The order read folds the events of the Order aggregate (OrderPlaced, OrderShipped) and
        // then those consumed by views producing Order (OrderCancelled, then an OrderPlaced that
        // is already present); nothing aggregates or produces OrderSummary, so the customer read
        // folds nothing.
        Assert.Equal([orderPlaced, shipped, cancelled], model.FoldedEventsOf(boundary.Reads[0]));
        Assert.Empty(model.FoldedEventsOf(boundary.Reads[1]));
        var query = model.BoundaryQueryFor(boundary);
        // Each term is widened by the folded events of the read sharing its tag, after its own
        // events: order keeps OrderShipped first and gains the rest, while region, with no read,
        // gets an empty list in place of null.
        Assert.Equal(new BoundaryQueryDescriptor([new BoundaryQueryTerm("order", "OrderId", [shipped, orderPlaced, cancelled]), new BoundaryQueryTerm("region", null, [])]), query);
        // The slice's own query is left as it was, so widening yields a new descriptor.
        Assert.Equal([shipped], boundary.BoundaryQuery.Terms[0].EventTypes);

        var unbounded = command("Place order", null);
        // A slice with no boundary query set gets back exactly what it holds.
        Assert.Same(unbounded.BoundaryQuery, model.BoundaryQueryFor(unbounded));
    }

    [Fact]
    public void Fields_that_come_from_no_source_are_incomplete_information()
    {
        var summary = new TypeShapeDescriptor(orderSummary,
        [
            new FieldDescriptor("Id", guid) { Identity = true },
            new FieldDescriptor("Total", money),
            new FieldDescriptor("Customer", text),
            new FieldDescriptor("Amount", money) { Mapping = new FieldMappingDescriptor(orderPlaced, "Total") },
        ]);
        var placedShape = new TypeShapeDescriptor(orderPlaced,
        [
            new FieldDescriptor("Id", guid),
            new FieldDescriptor("Total", money) { Mapping = new FieldMappingDescriptor(placeOrder, "Amount") },
            new FieldDescriptor("PlacedAt", text) { Generated = true },
        ]);
        var commandShape = new TypeShapeDescriptor(placeOrder, [new FieldDescriptor("Id", guid)]);
        var place = command("Place order", null, orderPlaced) with { Provenance = EventModelProvenance.Declared };
        var orders = view("Orders", orderSummary, orderPlaced) with { Provenance = EventModelProvenance.Specified };
        var model = new EventModelDescriptor("Shop", [place, orders]) { Shapes = [summary, placedShape, commandShape] };

        // A field counts as sourced when it is Identity, Generated, mapped, or found by name on a
        // source type. Total maps from PlaceOrder.Amount, which the command shape lacks, so it is
        // flagged; Id is on the command, and PlacedAt is Generated. In the view, Id is Identity,
        // Total is on OrderPlaced and Amount maps to it, which leaves only Customer.
        Assert.Equal(
        [
            ("Place order", "OrderPlaced.Total"),
            ("Orders", "OrderSummary.Customer"),
        ], model.IncompleteInformation.Select(x => (x.SliceName!, x.Field!)));
        // The message names the consumed events in parentheses and suggests a mapping or a further
        // consumed event.
        Assert.Equal("OrderSummary.Customer comes from none of the events the view consumes (OrderPlaced). " +
                     "Map it with Field(\"Customer\").From<…>(…), or consume the event that carries it", model.IncompleteInformationFor(orders)[0].Text);
        Assert.Equal("OrderPlaced.Total comes from neither the command, the aggregate nor a generated value (PlaceOrder). " +
                     "Map it with Field(\"Total\").From<…>(…), mark it [Generated], or add it to the command", model.IncompleteInformationFor(place)[0].Text);

        // A mapping from a source with no shape counts, while a name can't be found on it; a
        // derived slice is checked only once a declared one is merged into it.
        var unshaped = model with { Shapes = [summary, placedShape] };
        Assert.Equal(["OrderPlaced.Id"], unshaped.IncompleteInformationFor(place).Select(x => x.Field));
        Assert.Empty(model.IncompleteInformationFor(place with { Provenance = EventModelProvenance.Derived }));
        Assert.Single(model.IncompleteInformationFor((place with { Provenance = EventModelProvenance.Derived }).Merge(place)));
    }

    [Fact]
    public void Links_follow_events_messages_and_read_models_from_slice_to_slice()
    {
        var shipOrder = Scanned("ShipOrder");
        var place = command("Place order", null, orderPlaced) with { PublishedMessages = [shipOrder] };
        var orders = view("Orders", orderSummary, orderPlaced);
        var ship = new EventModelSliceDescriptor("Ship order", null, null, shipOrder, null, [], [], []);
        var notify = new EventModelSliceDescriptor("Notify", null, null, Declared("OrderPlaced"), null, [], [], [])
        {
            Pattern = SlicePattern.Automation, ReadsFrom = [orderSummary],
        };
        var model = new EventModelDescriptor("Shop", [place, orders, ship, notify]);

        // Links are listed by producing slice: an event consumed by a view, a published message
        // triggering a slice, an event triggering an automation, and a read model read by a slice.
        // The Declared OrderPlaced trigger still links to the Scanned one emitted.
        Assert.Equal(
        [
            ("Place order", "Orders", EventModelLinkKind.EventConsumed, "Shop.OrderPlaced"),
            ("Place order", "Ship order", EventModelLinkKind.MessageTriggers, "Shop.ShipOrder"),
            ("Place order", "Notify", EventModelLinkKind.EventTriggers, "Shop.OrderPlaced"),
            ("Orders", "Notify", EventModelLinkKind.ReadModelRead, "Shop.OrderSummary"),
        ], model.Links.Select(x => (x.FromSlice, x.ToSlice, x.Kind, x.Via.FullName)));
        var triggers = model.Links[2];
        // Each end's id pairs the slice with its role: the emitted event at the source, the
        // trigger at an automation target, the command at a target reached by a message.
        Assert.Equal(EventModelElement.IdFor("Place order", EventModelElementKind.Event, "Shop.OrderPlaced"), triggers.FromElementId);
        Assert.Equal(EventModelElement.IdFor("Notify", EventModelElementKind.Trigger, "Shop.OrderPlaced"), triggers.ToElementId);
        Assert.Equal(EventModelElement.IdFor("Ship order", EventModelElementKind.Command, "Shop.ShipOrder"), model.Links[1].ToElementId);
        // A lone slice has nothing to link to.
        Assert.Empty(new EventModelDescriptor("Shop", [place]).Links);
    }

    [Fact]
    public void Element_ids_are_the_same_for_the_same_values_and_differ_otherwise()
    {
        Assert.Equal(EventModelElement.IdFor("Place order", EventModelElementKind.Event, "Shop.OrderPlaced"),
            EventModelElement.IdFor("Place order", EventModelElementKind.Event, "Shop.OrderPlaced"));
        // These two would read alike if the parts were joined with slashes, yet the ids must still
        // differ.
        Assert.NotEqual(EventModelElement.IdFor("a/Event", EventModelElementKind.Command, "x"),
            EventModelElement.IdFor("a", EventModelElementKind.Event, "Command/x"));
        Assert.NotEqual(EventModelElement.IdFor("a", EventModelElementKind.Event, "x"),
            EventModelElement.IdFor("a", EventModelElementKind.Message, "x"));
    }

    [Fact]
    public void Provenance_stamps_only_what_carries_none_and_ranks_authored_lowest()
    {
        var model = new EventModelDescriptor("Shop", [command("Place order", null), command("Ship order", null) with { Provenance = EventModelProvenance.Observed }])
        {
            Aggregates = [new AggregateDescriptor(order, AggregateKind.Aggregate, [])],
            Tags = [new EventTagDescriptor("order", guid) { Provenance = EventModelProvenance.Specified }],
            Shapes = [new TypeShapeDescriptor(order, [])],
        };

        // Declared is stamped only where provenance is null; the Observed slice and the Specified
        // tag keep theirs.
        var stamped = model.WithProvenance(EventModelProvenance.Declared);

        Assert.Equal([EventModelProvenance.Declared, EventModelProvenance.Observed], stamped.Slices.Select(x => x.Provenance!.Value));
        Assert.Equal(EventModelProvenance.Declared, stamped.Aggregates[0].Provenance);
        Assert.Equal(EventModelProvenance.Specified, stamped.Tags[0].Provenance);
        Assert.Equal(EventModelProvenance.Declared, stamped.Shapes[0].Provenance);
        // Ranks run from -1 in enum declaration order; Authored ranks lowest, and a provenance
        // never outranks itself.
        Assert.Equal([-1, 0, 1, 2, 3], Enum.GetValues<EventModelProvenance>().Select(x => x.Rank()));
        Assert.True(EventModelProvenance.Declared.Outranks(EventModelProvenance.Authored));
        Assert.False(EventModelProvenance.Derived.Outranks(EventModelProvenance.Derived));
    }

    [Fact]
    public void Handler_relationships_become_slices_that_a_model_links()
    {
        var place = new HandlerRelationshipDescriptor(Scanned("OrderHandler"), placeOrder, [orderPlaced], order);
        var notify = new HandlerRelationshipDescriptor(Scanned("NotifyHandler"), orderPlaced, [], null) { Kind = PublisherKind.HttpEndpoint };

        // With no name given, notify's slice is named after its OrderPlaced message, so Place
        // order's emitted OrderPlaced triggers it; the target element id uses the Command kind.
        var model = new EventModelDescriptor("Shop", [place.ToSliceDescriptor("Place order"), notify.ToSliceDescriptor()]);

        var link = Assert.Single(model.Links);
        Assert.Equal(("Place order", "OrderPlaced", EventModelLinkKind.EventTriggers), (link.FromSlice, link.ToSlice, link.Kind));
        Assert.Equal(EventModelElement.IdFor("OrderPlaced", EventModelElementKind.Command, "Shop.OrderPlaced"), link.ToElementId);
    }

    [Theory]
    [InlineData(PublisherKind.Handler, SlicePattern.Command, TriggerKind.MessageHandler)]
    [InlineData(PublisherKind.HttpEndpoint, SlicePattern.Command, TriggerKind.Http)]
    [InlineData(PublisherKind.GrpcEndpoint, SlicePattern.Command, TriggerKind.Grpc)]
    [InlineData(PublisherKind.DirectBusCall, SlicePattern.Command, TriggerKind.MessageHandler)]
    [InlineData(PublisherKind.ProjectionSideEffect, SlicePattern.Automation, null)]
    [InlineData(PublisherKind.Scheduled, SlicePattern.Automation, TriggerKind.JobScheduler)]
    [InlineData(PublisherKind.External, SlicePattern.Translation, TriggerKind.External)]
    [InlineData((PublisherKind)99, SlicePattern.Command, null)]
    public void A_handler_relationship_becomes_the_slice_its_kind_implies(PublisherKind kind, SlicePattern pattern, TriggerKind? trigger)
    {
        var origin = new PublisherOrigin { Label = "POST /orders", ProjectionType = orderSummary };
        // Emitted events passed as null still come out as an empty list.
        var relationship = new HandlerRelationshipDescriptor(Scanned("OrderHandler"), placeOrder, null!, order)
        {
            Kind = kind, Origin = origin, HandlerMethod = "Handle",
        };

        var slice = relationship.ToSliceDescriptor();

        // With no name given, the slice is named after the message type, and the origin's Label
        // becomes its Context; an undefined kind falls back to Command with no trigger kind.
        Assert.Equal(("PlaceOrder", "POST /orders", pattern, trigger), (slice.Name, slice.Context, slice.Pattern!.Value, slice.TriggerKind));
        Assert.Equal([order], slice.AggregateTypes);
        Assert.Equal(("Handle", origin), (slice.HandlerMethod, slice.TriggerOrigin));
        Assert.Empty(slice.EmittedEvents);
        // A supplied name overrides the default, even when there is no target aggregate.
        Assert.Equal("Renamed", (relationship with { TargetAggregate = null }).ToSliceDescriptor("Renamed").Name);
    }
}
