/*
 * Pins the observable behaviour of the event-model descriptor records: the origin and wording of
 * every hotspot factory, and value equality over records that hold lists. It also covers how a
 * specification splits its identity and normalizes its rule, and the sentences that acts,
 * outcomes, given events and context rows print. Further facts cover example-map lookups, schedule
 * validation, the palette, trigger compatibility, inferred-hint matching and small value records.
 * Each fact builds values only through public factories and compares them with literal texts or
 * flags, so any change of wording or equality rule shows up here. Scanned and Declared come in
 * from Types through the using static.
 */
using JasperFx.Descriptors;
using JasperFx.Events.EventModeling;
using static ProofsAndAlgorithms.Tests.Types;

namespace ProofsAndAlgorithms.Tests;

public class DescriptorTests
{
    /// <summary>
    /// Two claims that differ in both provenance and value. Later entries vary Source or Value with
    /// with-expressions to reach the three wordings of a source disagreement.
    /// </summary>
    private static readonly EventModelClaim declared = new(EventModelProvenance.Declared, "Guid");
    private static readonly EventModelClaim observed = new(EventModelProvenance.Observed, "String");

    [Fact]
    public void Each_hotspot_factory_says_what_it_is_about()
    {
        // Each entry pairs a factory call with its expected origin and text. The asserts below
        // index into this array (0 question, 2 undeclared rule, 4 inferred hint, 6 incomplete
        // information, 10 disagreement, 15 label disagreement), so inserting or reordering entries
        // shifts them. The SourceDisagreement rows show that the first claim is kept. Different
        // provenances are both named, a shared Source reads as that source contradicting itself,
        // and equal provenance reads as two sources of that kind disagreeing.
        var texts = new (HotspotDescriptor Hotspot, HotspotOrigin Origin, string Text)[]
        {
            (HotspotDescriptor.Question("Who pays?"), HotspotOrigin.Prose, "Who pays?"),
            (HotspotDescriptor.Prose("Carrier unknown"), HotspotOrigin.Prose, "Carrier unknown"),
            (HotspotDescriptor.UndeclaredRule("Pay once", "orders/pay"), HotspotOrigin.UndeclaredRule,
                "A specification claims the rule 'Pay once', which the slice does not declare. Declare it with Rule(\"Pay once\"), or correct the claim"),
            (HotspotDescriptor.UnclaimedRule("Pay once"), HotspotOrigin.UnclaimedRule, "The rule 'Pay once' has no example: no specification claims it"),
            (HotspotDescriptor.InferredHint(new InferredHintDescriptor(EventModelRole.Pattern, "View"), "Reads like a view"), HotspotOrigin.InferredHint, "Reads like a view"),
            (HotspotDescriptor.UndeclaredRejection("closed"), HotspotOrigin.UndeclaredRejection,
                "A specification refuses with 'closed', which the slice does not declare. Declare it with Refuses(\"closed\")"),
            (HotspotDescriptor.IncompleteInformation("Orders", "OrderSummary", "Total", "no source"), HotspotOrigin.IncompleteInformation, "no source"),
            (HotspotDescriptor.PendingSpecification("orders/pay"), HotspotOrigin.PendingSpecification, "orders/pay"),
            (HotspotDescriptor.UnresolvedSpecification("orders/pay", "could not be reached"), HotspotOrigin.UnresolvedSpecification,
                "Specification 'orders/pay' could not be reached"),
            (HotspotDescriptor.PatternViolation(SlicePattern.View, EventModelRole.AggregateTypes, "Order"), HotspotOrigin.PatternViolation,
                "AggregateTypes: a View slice changes no state, but this one claims Order"),
            (HotspotDescriptor.SourceDisagreement(EventModelRole.TagType, observed, declared), HotspotOrigin.SourceDisagreement,
                "TagType: Observed claims String; Declared claims Guid"),
            (HotspotDescriptor.SourceDisagreement(EventModelRole.TagType, observed with { Source = "Orders.cs" }, declared with { Source = "Orders.cs" }),
                HotspotOrigin.SourceDisagreement, "TagType: Orders.cs contradicts itself — kept String, dropped Guid"),
            (HotspotDescriptor.SourceDisagreement(EventModelRole.TagType, observed, observed with { Value = "Int32" }), HotspotOrigin.SourceDisagreement,
                "TagType: two Observed sources disagree — kept String, dropped Int32"),
            (HotspotDescriptor.SliceCollision("Pay", declared with { Source = "model.md" }, observed), HotspotOrigin.SliceCollision,
                "model.md describes two slices named 'Pay' with different handlers — kept Guid, not folded: String. Give each its own name, e.g. by declaring its Domain."),
            (HotspotDescriptor.ModelCollapse("shop", ["Ordering", "Billing"]), HotspotOrigin.ModelCollapse,
                "shop hosts several Event Models and they were collapsed into one: Ordering, Billing"),
            (HotspotDescriptor.LabelDisagreement("OrderPlaced", new(EventModelProvenance.Derived, "\"Order placed\""), new(EventModelProvenance.Declared, "\"Placed\"")),
                HotspotOrigin.LabelDisagreement,
                "OrderPlaced is labelled \"Order placed\" and \"Placed\" — kept \"Order placed\", dropped \"Placed\". Give it one [EventModelLabel]."),
        };

        // Origin and text are compared as one tuple, so a failure shows both.
        Assert.All(texts, x => Assert.Equal((x.Origin, x.Text), (x.Hotspot.Origin, x.Hotspot.Text)));
        // Question and Prose share the Prose origin; IsQuestion is what tells them apart.
        Assert.True(texts[0].Hotspot.IsQuestion);
        Assert.Equal(EventModelRole.Pattern, texts[4].Hotspot.Role);
        // IncompleteInformation joins type and field into OrderSummary.Total and gives the hotspot
        // the Fields role.
        Assert.Equal(("Orders", "OrderSummary.Total", EventModelRole.Fields), (texts[6].Hotspot.SliceName!, texts[6].Hotspot.Field!, texts[6].Hotspot.Role!.Value));
        // Besides its text, an undeclared-rule hotspot keeps the specification identity and the
        // rule as separate members.
        Assert.Equal(("orders/pay", "Pay once"), (texts[2].Hotspot.SpecificationIdentity!, texts[2].Hotspot.Rule!));
        // The first claim passed to SourceDisagreement is the winner, the second the loser.
        Assert.Equal((observed, declared), (texts[10].Hotspot.WinningClaim!, texts[10].Hotspot.LosingClaim!));
        // The losing label value keeps the quotes it was given with.
        Assert.Equal("\"Placed\"", texts[15].Hotspot.LosingClaim!.Value);
        // A null hint is refused with ArgumentNullException rather than producing a hotspot.
        Assert.Throws<ArgumentNullException>(() => HotspotDescriptor.InferredHint(null!, "text"));
    }

    [Fact]
    public void Hotspots_are_equal_and_hash_alike_by_value_with_collapsed_names_in_order()
    {
        // The same names arrive through a List and a lazy Select. Equality and hashing go by the
        // names, not by the collection instance or its type.
        var collapse = HotspotDescriptor.ModelCollapse("shop", new List<string> { "Ordering", "Billing" });
        var same = HotspotDescriptor.ModelCollapse("shop", new[] { "Ordering", "Billing" }.Select(x => x));

        Assert.Equal(collapse, same);
        Assert.Equal(collapse.GetHashCode(), same.GetHashCode());
        // The order of collapsed names counts: reversing them makes the hotspot differ.
        Assert.NotEqual(collapse, collapse with { CollapsedModelNames = ["Billing", "Ordering"] });
        // The same text from different factories yields unequal hotspots.
        Assert.NotEqual(HotspotDescriptor.Prose("Who pays?"), HotspotDescriptor.Question("Who pays?"));
        // Claim members take part in equality even on hotspot kinds that do not set them.
        Assert.NotEqual(HotspotDescriptor.Prose("x"), HotspotDescriptor.Prose("x") with { WinningClaim = declared });
        // All three collapse to one set entry, so hash codes agree with equality.
        Assert.Single(new HashSet<HotspotDescriptor> { collapse, same, HotspotDescriptor.ModelCollapse("shop", ["Ordering", "Billing"]) });
    }

    [Fact]
    public void A_specification_splits_its_identity_and_keeps_one_rule_in_normal_form()
    {
        // The body's own rule, Pay twice, differs from the rule the descriptor is given below.
        var body = new SpecificationBody
        {
            Rule = "Pay twice",
            GivenEvents = [new GivenEventDescriptor("OrderPlaced") { Values = new Dictionary<string, string> { ["Id"] = "7" }, Stream = "s1" }],
            Act = SpecificationActDescriptor.MessageReceived("PayOrder"),
            Outcomes = [SpecificationOutcomeDescriptor.Refusal("already paid")],
        };
        // The descriptor's rule is trimmed, with surrounding spaces and the newline removed.
        var specification = new SpecificationDescriptor("orders/pay/again") { Body = body, Rule = "  Pay once \n" };

        // Only the first slash separates: orders/pay/again gives feature orders and scenario
        // pay/again.
        Assert.Equal(("orders", "pay/again"), (specification.Feature, specification.Scenario!));
        Assert.Equal("Pay once", specification.Rule);
        // Body reports the descriptor's normalized rule, while the body instance passed in keeps
        // Pay twice. Reading Body leaves the original untouched.
        Assert.Equal("Pay once", specification.Body!.Rule);
        Assert.Equal("Pay twice", body.Rule);
        // With a descriptor rule set, ClaimedRule is that rule.
        Assert.Equal("Pay once", specification.ClaimedRule);
        // When the descriptor's rule already equals the body's, Body returns the very instance it
        // was given.
        Assert.Same(body, (specification with { Rule = "Pay twice" }).Body);
        // With no descriptor rule, ClaimedRule falls back to the body's rule, trimmed.
        Assert.Equal("Pay twice", new SpecificationDescriptor("orders") { Body = body with { Rule = " Pay twice " } }.ClaimedRule);
        // An identity without a slash is all feature and has no scenario.
        Assert.Equal("orders", new SpecificationDescriptor("orders").Feature);
        Assert.Null(new SpecificationDescriptor("orders").Scenario);
        // A blank rule normalizes to null, so nothing is claimed.
        Assert.Null(new SpecificationDescriptor("orders") { Rule = "  " }.ClaimedRule);

        // A Refusal among the outcomes makes the body refuse.
        Assert.True(body.Refuses);
        Assert.False(body.IsEmpty);
        // Null lists are tolerated, and a rule alone does not make a body non-empty.
        Assert.True(new SpecificationBody { Rule = "Pay once", GivenEvents = null!, Outcomes = null! }.IsEmpty);
        // NothingEmitted is an outcome but not a refusal.
        Assert.False(new SpecificationBody { Outcomes = [SpecificationOutcomeDescriptor.NothingEmitted()] }.Refuses);
        // A tenant alone is enough to make a body non-empty.
        Assert.False(new SpecificationBody { Tenant = "acme" }.IsEmpty);
    }

    [Fact]
    public void Acts_outcomes_given_events_and_context_rows_read_as_sentences()
    {
        // Values print in insertion order, as { Id: 7, Total: 10 }.
        var values = new Dictionary<string, string> { ["Id"] = "7", ["Total"] = "10" };
        var one = new Dictionary<string, string> { ["Id"] = "7" };

        // Each act kind prints as one sentence. Optional parts such as a request body or values
        // are left out when not given, as the bare POST line shows. A kind outside the enum, cast
        // from 99, prints as its number.
        Assert.Equal(
        [
            "PayOrder { Id: 7, Total: 10 } received",
            "OrderPaid published",
            "GET /orders/{id} {\"x\":1} { Id: 7 }",
            "POST /orders",
            "Orders queried { Id: 7 }",
            "time advances by 7 days",
            "Refunded { Id: 7 } arrives from outside",
            "scheduled messages execute",
            "99",
        ], new[]
        {
            SpecificationActDescriptor.MessageReceived("PayOrder", values),
            SpecificationActDescriptor.MessagePublished("OrderPaid"),
            SpecificationActDescriptor.HttpRequest("GET", "/orders/{id}", "{\"x\":1}", one, one),
            SpecificationActDescriptor.HttpRequest("POST", "/orders"),
            SpecificationActDescriptor.ReadModelQueried("Orders", one),
            SpecificationActDescriptor.TimeAdvances("7 days"),
            SpecificationActDescriptor.ForeignEventReceived("Refunded", one),
            SpecificationActDescriptor.ScheduledMessagesExecute(),
            new SpecificationActDescriptor((SpecificationActKind)99),
        }.Select(x => x.ToString()));
        // RouteValues defaults to an empty collection, not null.
        Assert.Empty(SpecificationActDescriptor.TimeAdvances("1 day").RouteValues);

        // Read-model outcomes print by shape and match mode. Rows with Subset reads containing and
        // Rows with Exact reads exactly, each followed by a row count that is 0 when no values are
        // given; None reads no Orders. Refusal shows only its reason, not the mentioned events.
        // MessageCaused reads scheduled or sent, and BoundaryExpectation shows only its boundary.
        Assert.Equal(
        [
            "OrderPaid { Id: 7 } on s1",
            "Order { Id: 7 }",
            "Orders containing 0 rows",
            "Orders exactly 0 rows",
            "no Orders",
            "refused: closed",
            "SendReceipt scheduled",
            "SendReceipt { Id: 7 } sent",
            "boundary order=7",
            "nothing emitted",
        ], new[]
        {
            SpecificationOutcomeDescriptor.EventEmitted("OrderPaid", one) with { Stream = "s1" },
            SpecificationOutcomeDescriptor.ReadModel("Order", SpecificationReadModelShape.Single, SpecificationMatchMode.Exact, one),
            SpecificationOutcomeDescriptor.ReadModel("Orders", SpecificationReadModelShape.Rows, SpecificationMatchMode.Subset),
            SpecificationOutcomeDescriptor.ReadModel("Orders", SpecificationReadModelShape.Rows, SpecificationMatchMode.Exact),
            SpecificationOutcomeDescriptor.ReadModel("Orders", SpecificationReadModelShape.None, SpecificationMatchMode.Exact),
            SpecificationOutcomeDescriptor.Refusal("closed", mentioned: ["OrderClosed"]),
            SpecificationOutcomeDescriptor.MessageCaused("SendReceipt", scheduled: true),
            SpecificationOutcomeDescriptor.MessageCaused("SendReceipt", one),
            SpecificationOutcomeDescriptor.BoundaryExpectation("order=7", ["OrderPaid"]),
            SpecificationOutcomeDescriptor.NothingEmitted(),
        }.Select(x => x.ToString()));
        // NotConflicting defaults to empty when no events are named.
        Assert.Empty(SpecificationOutcomeDescriptor.BoundaryExpectation("order=7").NotConflicting);

        Assert.Equal("OrderPlaced { Id: 7 } on s1", new GivenEventDescriptor("OrderPlaced") { Values = one, Stream = "s1" }.ToString());
        // Null values and tags are tolerated and print as the bare event name.
        Assert.Equal("OrderPlaced", new GivenEventDescriptor("OrderPlaced") { Values = null!, Tags = null! }.ToString());
        Assert.Equal("Orders { Id: 7 }", new ContextReadModelDescriptor("Orders") { Values = one }.ToString());
        // Once Rows is set, the row count is printed instead of Values.
        Assert.Equal("Orders (2 rows)", new ContextReadModelDescriptor("Orders") { Values = one, Rows = [one, one] }.ToString());
    }

    [Fact]
    public void An_example_map_finds_the_rule_of_a_specification_and_compares_by_content()
    {
        // The rule's two specifications are the identities RuleOf searches.
        var payOnce = new ExampleMapRule("Pay once", ["orders/pay", "orders/pay-again"]) { Declared = true };
        // A rule accepts null specifications. orders/browse sits in the second list, outside any
        // rule.
        var map = new ExampleMapDescriptor([payOnce, new ExampleMapRule("Ship fast", null!)], ["orders/browse"], []);

        // RuleOf returns the rule instance whose specifications contain the identity.
        Assert.Same(payOnce, map.RuleOf("orders/pay-again"));
        // A specification listed outside every rule has no rule.
        Assert.Null(map.RuleOf("orders/browse"));
        Assert.False(map.IsEmpty);
        // A rule with null specifications has no examples.
        Assert.False(map.Rules[1].HasExamples);
        // Two rules are too few to make a split candidate; the five-rule copy below is enough.
        Assert.False(map.IsSplitCandidate);
        Assert.True((map with { Rules = Enumerable.Range(0, 5).Select(x => new ExampleMapRule($"Rule {x}", [])).ToList() }).IsSplitCandidate);
        // Empty holds nothing in any list, and one question is enough to make a map non-empty.
        Assert.True(ExampleMapDescriptor.Empty.IsEmpty);
        Assert.False((ExampleMapDescriptor.Empty with { Questions = ["Who pays?"] }).IsEmpty);

        // Built from fresh lists, with [] where map had null for Ship fast. Equality therefore
        // treats null specifications like an empty list and compares contents.
        var copy = new ExampleMapDescriptor([new ExampleMapRule("Pay once", ["orders/pay", "orders/pay-again"]) { Declared = true }, new ExampleMapRule("Ship fast", [])],
            new List<string> { "orders/browse" }, new List<string>());
        Assert.Equal(map, copy);
        Assert.Equal(map.GetHashCode(), copy.GetHashCode());
        // Declared, the order of specifications and Provenance each take part in rule equality.
        // The default Provenance is not Declared.
        Assert.NotEqual(payOnce, payOnce with { Declared = false });
        Assert.NotEqual(payOnce, payOnce with { Specifications = ["orders/pay-again", "orders/pay"] });
        Assert.NotEqual(payOnce, payOnce with { Provenance = EventModelProvenance.Declared });

        // Normalize trims all surrounding whitespace, including the carriage return and newline.
        Assert.Equal("Pay once", RuleDescriptor.Normalize("  Pay once\r\n"));
        // Whitespace-only text normalizes to null.
        Assert.Null(RuleDescriptor.Normalize(" \n"));
        // SameText compares normalized texts, case-sensitively.
        Assert.True(RuleDescriptor.SameText(" Pay once ", "Pay once"));
        Assert.False(RuleDescriptor.SameText("Pay once", "pay once"));
        // Two blanks are not the same text, since neither normalizes to a rule.
        Assert.False(RuleDescriptor.SameText("", " "));
        Assert.Equal("Pay once", new RuleDescriptor("Pay once").ToString());
    }

    [Fact]
    public void Schedules_refuse_what_cannot_fire_and_read_as_text()
    {
        // An interval prints as a TimeSpan, and cron and named schedules are trimmed. A Named kind
        // with no name prints as scheduled.
        Assert.Equal(["every 00:05:00", "cron 0 * * * *", "nightly", "scheduled"],
            new[]
            {
                ScheduleDescriptor.EveryInterval(TimeSpan.FromMinutes(5)),
                ScheduleDescriptor.OnCron("  0 * * * * "),
                ScheduleDescriptor.Named(" nightly "),
                new ScheduleDescriptor(ScheduleKind.Named),
            }.Select(x => x.ToString()));

        // A zero interval is out of range, and blank cron expressions and null names are refused.
        Assert.Throws<ArgumentOutOfRangeException>(() => ScheduleDescriptor.EveryInterval(TimeSpan.Zero));
        Assert.Throws<ArgumentException>(() => ScheduleDescriptor.OnCron(" "));
        Assert.Throws<ArgumentException>(() => ScheduleDescriptor.Named(null!));
    }

    [Fact]
    public void The_palette_gives_each_kind_its_fill_and_any_other_grey()
    {
        // One fill per defined kind, in the enum's declaration order; several kinds share a fill.
        Assert.Equal(
            ["#FFFFFF", "#5B9BD5", "#5B9BD5", "#FFF2A8", "#F5A623", "#5B9BD5", "#7ED321", "#7ED321", "#F8BBD0", "#E91E63", "#FFFFFF"],
            Enum.GetValues<EventModelElementKind>().Select(EventModelPalette.ColorFor));
        // A value outside the enum gets the grey fallback.
        Assert.Equal("#CCCCCC", EventModelPalette.ColorFor((EventModelElementKind)42));
    }

    [Fact]
    public void Only_human_bridges_two_trigger_kinds_that_a_person_can_fire()
    {
        // Only message-handler, HTTP and gRPC triggers can be fired by a person.
        Assert.Equal([TriggerKind.MessageHandler, TriggerKind.Http, TriggerKind.Grpc],
            Enum.GetValues<TriggerKind>().Where(x => x.CanBeHumanTriggered()));
        // Human is compatible with any kind a person can fire, in either order.
        Assert.True(TriggerKind.Human.IsCompatibleWith(TriggerKind.Grpc));
        Assert.True(TriggerKind.Http.IsCompatibleWith(TriggerKind.Human));
        // A kind is compatible with itself.
        Assert.True(TriggerKind.External.IsCompatibleWith(TriggerKind.External));
        // Two different kinds, neither of them Human, are not compatible even if both can be fired
        // by a person.
        Assert.False(TriggerKind.Http.IsCompatibleWith(TriggerKind.Grpc));
        // JobScheduler cannot be fired by a person, so it is not compatible with Human.
        Assert.False(TriggerKind.JobScheduler.IsCompatibleWith(TriggerKind.Human));
    }

    [Fact]
    public void Inferred_hints_match_by_role_then_by_type_or_value()
    {
        // An untyped hint known only by role and value; typed adds a type descriptor to the same
        // role and value.
        var byName = new InferredHintDescriptor(EventModelRole.AggregateTypes, "Order");
        var typed = byName with { Type = Scanned("Order") };

        // When only one side has a type, the values decide.
        Assert.True(byName.SameHint(typed));
        // Value comparison is case-sensitive.
        Assert.False(byName.SameHint(byName with { Value = "order" }));
        // Roles must match before anything else is compared.
        Assert.False(byName.SameHint(byName with { Role = EventModelRole.StartsStream }));
        // When both sides have a type, the type decides and Value is ignored. The types here come
        // from different helpers yet still match.
        Assert.True(typed.SameHint(typed with { Value = "Anything", Type = Declared("Order") }));
        // Different types on both sides fail even with equal values.
        Assert.False(typed.SameHint(typed with { Type = Scanned("Invoice") }));
        // A null hint to compare with is refused.
        Assert.Throws<ArgumentNullException>(() => byName.SameHint(null!));

        // ToString prints a verb for the role, then the value. Against, Decides and TriggeredBy
        // replace three role names, and both trigger roles print alike.
        Assert.Equal(
            ["Against Order", "StartsStream Order", "Decides Order", "Pattern Order", "TriggeredBy Order", "TriggeredBy Order", "Fields Order"],
            new[] { EventModelRole.AggregateTypes, EventModelRole.StartsStream, EventModelRole.DeciderModel, EventModelRole.Pattern,
                    EventModelRole.TriggerLabel, EventModelRole.TriggerKind, EventModelRole.Fields }
                .Select(x => (byName with { Role = x }).ToString()));
    }

    [Fact]
    public void Value_records_compare_and_print_by_their_contents()
    {
        // Role lists compare by contents, whatever collection type holds them.
        Assert.Equal(new ActorDescriptor("Clerk", ["Admin", "Billing"]), new ActorDescriptor("Clerk", new List<string> { "Admin", "Billing" }));
        // Omitted and null roles hash alike.
        Assert.Equal(new ActorDescriptor("Clerk").GetHashCode(), new ActorDescriptor("Clerk", null).GetHashCode());
        // Role order counts.
        Assert.NotEqual(new ActorDescriptor("Clerk", ["Admin", "Billing"]), new ActorDescriptor("Clerk", ["Billing", "Admin"]));
        // Roles print in brackets only when there are any.
        Assert.Equal(["Customer", "Clerk [Admin, Billing]"], new[] { new ActorDescriptor("Customer"), new ActorDescriptor("Clerk", ["Admin", "Billing"]) }.Select(x => x.ToString()));

        var term = new BoundaryQueryTerm("order", "Id", [Scanned("OrderPlaced")]);
        // Type lists compare by contents, and a null list equals an empty one.
        Assert.Equal(term, new BoundaryQueryTerm("order", "Id", new List<TypeDescriptor> { Scanned("OrderPlaced") }));
        Assert.Equal(new BoundaryQueryTerm("order", null, null), new BoundaryQueryTerm("order", null, []));
        // Member takes part in equality.
        Assert.NotEqual(term, term with { Member = null });
        // with { } copies the term, and the descriptors still hash alike over separate lists.
        Assert.Equal(new BoundaryQueryDescriptor([term]).GetHashCode(), new BoundaryQueryDescriptor(new List<BoundaryQueryTerm> { term with { } }).GetHashCode());
        // Empty equals a query built from an empty list.
        Assert.Equal(BoundaryQueryDescriptor.Empty, new BoundaryQueryDescriptor([]));
        Assert.True(new BoundaryQueryDescriptor([]).IsEmpty);

        // Many adds [] and Optional adds ? after the type name; Identity, Pii and Label do not
        // show in the text.
        Assert.Equal(["Tags: String[]?", "Id: Guid"],
            new[]
            {
                new FieldDescriptor("Tags", Scanned("String")) { Cardinality = FieldCardinality.Many, Optional = true },
                new FieldDescriptor("Id", Scanned("Guid")) { Identity = true, Pii = true, Label = "ID" },
            }.Select(x => x.ToString()));

        // Claimant is the Source when one is given, otherwise the provenance name.
        Assert.Equal("Orders.cs", new EventModelClaim(EventModelProvenance.Derived, "x", "Orders.cs").Claimant);
        Assert.Equal("Derived", new EventModelClaim(EventModelProvenance.Derived, "x").Claimant);
    }
}
