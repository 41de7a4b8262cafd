/*
 * Round-trips specification and event model descriptors through System.Text.Json with default
 * options. Each test checks that authored values survive, that computed members such as Refuses,
 * Feature, ClaimedRule and Verb are left out of the JSON, and that members absent from the input
 * come back empty or null, not missing.
 */
using System.Text.Json;
using JasperFx.Descriptors;
using JasperFx.Events.EventModeling;

namespace ProofsAndAlgorithms.Tests;

public class SerializationTests
{
    /// <summary>
    /// The null-forgiving operator assumes the JSON always reads back as a value.
    /// </summary>
    private static T roundTrip<T>(T value) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value))!;

    [Fact]
    public void A_specification_binding_round_trips_with_its_types_and_body()
    {
        // The labels asserted below, 'Till receipt' and 'By card', are read by TypeDescriptor.For
        // from the types themselves and must survive the round trip.
        var method = TypeDescriptor.For(typeof(PaymentMethod));
        var binding = new SpecificationBindingDescriptor("Shop:Orders.PayOrder")
        {
            CommandType = TypeDescriptor.For(typeof(Receipt)),
            SliceName = "Pay order",
            ResolvedTypes = [method],
            Rule = "Pay once",
            Body = new SpecificationBody
            {
                Status = SpecificationStatus.Proposed,
                GivenEvents = [new GivenEventDescriptor("OrderPlaced") { Values = new Dictionary<string, string> { ["Id"] = "7" } }],
                Context = [new ContextReadModelDescriptor("Orders") { Rows = [new Dictionary<string, string> { ["Id"] = "7" }] }],
                Act = SpecificationActDescriptor.HttpRequest("POST", "/orders/{id}/pay", routeValues: new Dictionary<string, string> { ["id"] = "7" }),
                Outcomes = [SpecificationOutcomeDescriptor.Refusal("paid", mentioned: ["OrderPaid"])],
            },
        };

        var json = JsonSerializer.Serialize(binding);
        var copy = JsonSerializer.Deserialize<SpecificationBindingDescriptor>(json)!;

        Assert.Equal(("Shop:Orders.PayOrder", "Pay order", "Pay once"), (copy.Identity, copy.SliceName!, copy.Rule!));
        Assert.Equal(binding.CommandType, copy.CommandType);
        Assert.Equal("Till receipt", copy.CommandType!.Label);
        Assert.Equal(("PaymentMethod", "By card"), (copy.ResolvedTypes.Single().Name, copy.ResolvedTypes.Single().MemberLabels!["Card"]));
        Assert.Equal(SpecificationStatus.Proposed, copy.Body!.Status);
        Assert.Equal("OrderPlaced { Id: 7 }", copy.Body.GivenEvents.Single().ToString());
        Assert.Equal("Orders (1 rows)", copy.Body.Context.Single().ToString());
        Assert.Equal("7", copy.Body.Act!.RouteValues["id"]);
        Assert.Equal(("refused: paid", "OrderPaid"), (copy.Body.Outcomes.Single().ToString(), copy.Body.Outcomes.Single().Mentioned.Single()));
        // Refuses is computed from the refusal outcome: it holds after the round trip yet is never
        // written, and neither is IsEmpty.
        Assert.True(copy.Body.Refuses);
        Assert.DoesNotContain("Refuses", json);
        Assert.DoesNotContain("IsEmpty", json);
        // A binding written without resolved types reads back with an empty list.
        Assert.Empty(roundTrip(new SpecificationBindingDescriptor("Shop:Orders.Browse")).ResolvedTypes);
    }

    [Fact]
    public void A_specification_envelope_round_trips_its_rule_and_leaves_the_derived_parts_out()
    {
        var envelope = new SpecificationDescriptor("orders/pay", [new TypeDescriptor("Order", "Shop.Order", "Shop")])
        {
            Rule = " Pay once ",
            Body = new SpecificationBody { Rule = "Pay twice", Tenant = "acme" },
        };

        var json = JsonSerializer.Serialize(envelope);
        var copy = JsonSerializer.Deserialize<SpecificationDescriptor>(json)!;

        // The envelope's rule is trimmed and overrides the body's, so both read 'Pay once' after
        // the round trip, while the body's Tenant is kept.
        Assert.Equal(("orders/pay", "Pay once", "Pay once", "acme"), (copy.Identity, copy.Rule!, copy.Body!.Rule!, copy.Body.Tenant!));
        Assert.Equal(envelope.ResolvedTypes, copy.ResolvedTypes);
        Assert.DoesNotContain("Feature", json);
        Assert.DoesNotContain("ClaimedRule", json);
        // JSON that omits ResolvedTypes still yields an empty list.
        Assert.Empty(JsonSerializer.Deserialize<SpecificationDescriptor>("{\"Identity\":\"orders\"}")!.ResolvedTypes);
    }

    [Fact]
    public void Claims_actors_and_hints_round_trip_through_their_json_constructors()
    {
        var claim = new EventModelClaim(EventModelProvenance.Observed, "Guid", "Orders.cs");
        Assert.Equal(claim, roundTrip(claim));
        // The claim's provenance is written as its number, and the Source that is absent here
        // comes back null.
        Assert.Null(JsonSerializer.Deserialize<EventModelClaim>("{\"Provenance\":1,\"Value\":\"Guid\"}")!.Source);

        var actor = new ActorDescriptor("Clerk", ["Admin"]);
        Assert.Equal(actor, roundTrip(actor));
        // Absent roles come back as an empty list.
        Assert.Empty(JsonSerializer.Deserialize<ActorDescriptor>("{\"Name\":\"Customer\"}")!.RequiredRoles);

        var hint = new InferredHintDescriptor(EventModelRole.DeciderModel, "Order") { Type = new TypeDescriptor("Order", "Shop.Order", "Shop") };
        var json = JsonSerializer.Serialize(hint);
        Assert.Equal(hint, JsonSerializer.Deserialize<InferredHintDescriptor>(json));
        // Verb is not written for a hint, yet the hint still compares equal after reading it back.
        Assert.DoesNotContain("Verb", json);
    }
}
