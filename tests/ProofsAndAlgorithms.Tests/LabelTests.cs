/*
 * Exercises EventModelLabelLookup and EventModelLabels. It covers resolving free-text titles to
 * types, fields and enum members by label or by name, along with the ambiguity and unmatched
 * callouts. It also covers lookups fed from CLR types or from names, the merging of conflicting
 * labels across descriptors, and reading labels from attributes, including same-named ones
 * declared elsewhere. PaymentMethod and Receipt carry labels on an enum member, a type, a
 * constructor parameter and a property, and leave Cash and Total unlabelled for the name fallback.
 */
using System.Reflection;
using JasperFx.Descriptors;
using JasperFx.Events.EventModeling;
using static ProofsAndAlgorithms.Tests.Types;

namespace ProofsAndAlgorithms.Tests;

public enum PaymentMethod
{
    /// <summary>
    /// Only Card is labelled, so Cash can resolve by name alone.
    /// </summary>
    [EventModelLabel("By card")] Card,
    Cash,
}

[EventModelLabel("Till receipt")]
public sealed record Receipt([EventModelLabel("Receipt no")] string Number)
{
    [EventModelLabel("Paid at")] public DateTime PaidAt { get; init; }

    public decimal Total { get; init; }
}

public class LabelTests
{
    /// <summary>
    /// Two slices share OrderPlaced. OrderPlaced and OrderSummary are both labelled Order, so that
    /// title is ambiguous. PaymentMethod enters only as the type of a shape field.
    /// </summary>
    private static EventModelDescriptor model()
    {
        var placeOrder = Scanned("PlaceOrder", "Place an order");
        var orderPlaced = Scanned("OrderPlaced", "Order");
        var orderSummary = Scanned("OrderSummary", "Order");
        var method = TypeDescriptor.For(typeof(PaymentMethod));
        return new EventModelDescriptor("Shop",
        [
            new EventModelSliceDescriptor("Place order", null, null, placeOrder, null, [orderPlaced], [], []),
            new EventModelSliceDescriptor("Orders", null, null, null, null, [], [orderPlaced], [orderSummary]) { Pattern = SlicePattern.View },
        ])
        {
            Shapes =
            [
                new TypeShapeDescriptor(orderPlaced,
                [
                    new FieldDescriptor("OrderId", Scanned("Guid")) { Label = "Order ID" },
                    new FieldDescriptor("Method", method),
                ]),
            ],
        };
    }

    [Fact]
    public void A_lookup_over_a_model_resolves_titles_by_label_by_name_and_reports_the_rest()
    {
        var lookup = EventModelLabelLookup.For(model());

        // Matching ignores case: place an order finds the label Place an order.
        var byLabel = lookup.ResolveType("place an order");
        Assert.Equal((EventModelTitleResolution.Label, "Shop.PlaceOrder"), (byLabel.Resolution, byLabel.Type!.FullName));

        // This title is not a label, so it falls back to the type name, with case and spacing
        // ignored.
        var byName = lookup.ResolveType("order summary");
        Assert.Equal((EventModelTitleResolution.Name, "OrderSummary"), (byName.Resolution, byName.Type!.Name));

        // Two types carry the label, so no type is chosen and the callout names both.
        var ambiguous = lookup.ResolveType("Order");
        Assert.Equal(EventModelTitleResolution.Ambiguous, ambiguous.Resolution);
        Assert.Null(ambiguous.Type);
        Assert.Equal("title-label-ambiguous", ambiguous.CalloutCode);
        Assert.StartsWith("\"Order\" is the label of Shop.OrderPlaced and Shop.OrderSummary,", ambiguous.Callout);

        // An unmatched title gets a callout that suggests the attribute to add.
        var unmatched = lookup.ResolveType("Shipment");
        Assert.Equal(EventModelTitleResolution.Unmatched, unmatched.Resolution);
        Assert.Contains("[EventModelLabel(\"Shipment\")]", unmatched.Callout);

        var orderPlaced = Scanned("OrderPlaced");
        // Separators are ignored, so Order-ID finds the label Order ID.
        Assert.Equal("OrderId", lookup.ResolveField(orderPlaced, "Order-ID").Member);
        Assert.Equal("Method", lookup.ResolveField(orderPlaced, "method").Member);
        // Enum members resolve through the enum's descriptor, here by the Card label.
        Assert.Equal("Card", lookup.ResolveMember(TypeDescriptor.For(typeof(PaymentMethod)), "by card").Member);
        // The enum is known through a field only, so it is no card a type title can name.
        Assert.DoesNotContain(lookup.Types, x => x.Name == "PaymentMethod");
    }

    [Fact]
    public void A_clr_type_registers_its_own_label_and_those_of_its_properties_and_constructor_parameters()
    {
        // AddType returns the lookup, so registrations chain.
        var lookup = new EventModelLabelLookup().AddType(typeof(Receipt)).AddType(typeof(PaymentMethod));
        var receipt = TypeDescriptor.For(typeof(Receipt));

        Assert.Equal(receipt, lookup.ResolveType("Till receipt").Type);
        Assert.Equal("Number", lookup.ResolveField(receipt, "Receipt no").Member);
        Assert.Equal("PaidAt", lookup.ResolveField(receipt, "Paid at").Member);
        // Total has no label, so it resolves by name.
        Assert.Equal((EventModelTitleResolution.Name, "Total"),
            (lookup.ResolveField(receipt, "total").Resolution, lookup.ResolveField(receipt, "total").Member));
        Assert.Equal(EventModelTitleResolution.Unmatched, lookup.ResolveField(receipt, "Tip").Resolution);
        Assert.Equal("Card", lookup.ResolveMember("PaymentMethod", "By card").Member);
        Assert.Equal(EventModelTitleResolution.Name, lookup.ResolveMember("PaymentMethod", "cash").Resolution);
    }

    [Fact]
    public void A_symbol_registered_by_name_folds_into_the_one_scanned_type_of_its_name_and_stands_alone_beside_two()
    {
        // A name-only Invoice with a label and a field follows one scanned Invoice, so it folds
        // into that type.
        var lookup = new EventModelLabelLookup()
            .AddType(Scanned("Invoice"))
            .AddType("Invoice", "Bill")
            .AddField("Invoice", "Amount", "Sum due");

        Assert.Equal("Shop", lookup.ResolveType("Bill").Type!.AssemblyName);
        Assert.Equal("Amount", lookup.ResolveField(Scanned("Invoice"), "Sum due").Member);

        // A second Invoice with another full name means the name-only symbol no longer folds into
        // one type. It stands alone with an empty assembly name, and three types are counted.
        lookup.AddType(new TypeDescriptor("Invoice", "Billing.Invoice", "Billing"));
        Assert.Equal(string.Empty, lookup.ResolveType("Bill").Type!.AssemblyName);
        Assert.Equal(3, lookup.Types.Count);
    }

    [Fact]
    public void Titles_resolve_exact_before_case_blind_before_separator_blind_and_need_labels_to_be_unmatched()
    {
        // Refund and Repayment have labels that differ only in case, and Rebate's label holds a
        // hyphen.
        var lookup = new EventModelLabelLookup()
            .AddType("Refund", "Pay back")
            .AddType("Repayment", "pay back")
            .AddType("Rebate", "Give-Back");

        // Surrounding and repeated spaces are normalized before the exact, case-sensitive stage,
        // which picks Refund alone.
        Assert.Equal("Refund", lookup.ResolveType("Pay  back ").Type!.Name);
        // There is no exact match, and ignoring case hits both Pay back labels, so the title is
        // ambiguous.
        Assert.Equal(EventModelTitleResolution.Ambiguous, lookup.ResolveType("PAY BACK").Resolution);
        // Only once case and separators such as the underscore and exclamation mark are ignored
        // does give_back! reach Give-Back.
        Assert.Equal("Rebate", lookup.ResolveType("give_back!").Type!.Name);
        // Nothing remains of this title once separators go, so it matches nothing.
        Assert.Equal(EventModelTitleResolution.Unmatched, lookup.ResolveType("...").Resolution);

        // A field registered with a null label leaves the lookup with no labels at all.
        var unlabelled = new EventModelLabelLookup().AddField("Refund", "Amount", null);
        Assert.False(unlabelled.HasLabels);
        // Without any label, failures report NotLabelled rather than Unmatched.
        Assert.Equal(EventModelTitleResolution.NotLabelled, unlabelled.ResolveType("Shipment").Resolution);
        Assert.Equal(EventModelTitleResolution.NotLabelled, unlabelled.ResolveField("Order", "Total").Resolution);
        // Blank type or member names are refused.
        Assert.Throws<ArgumentException>(() => unlabelled.AddMember(" ", "Card", "By card"));
        Assert.Throws<ArgumentException>(() => unlabelled.AddField(Scanned("Order"), "", null));
    }

    [Fact]
    public void Merging_keeps_one_label_per_type_and_places_each_dropped_spelling_on_its_slices_or_the_model()
    {
        // The declared source labels OrderPlaced Order placed and Address Address.
        var first = new EventModelDescriptor("Shop",
        [
            new EventModelSliceDescriptor("Place order", null, null, null, null, [Scanned("OrderPlaced", "Order placed")], [], []),
        ])
        {
            Shapes = [new TypeShapeDescriptor(Scanned("Address", "Address"), [])],
        }.WithProvenance(EventModelProvenance.Declared);
        // The observed source labels the same types Order received and Postal address.
        var second = new EventModelDescriptor("Shop",
        [
            new EventModelSliceDescriptor("Board", null, null, null, null, [], [Scanned("OrderPlaced", "Order received")], []) { Pattern = SlicePattern.View },
        ])
        {
            Shapes = [new TypeShapeDescriptor(Scanned("Address", "Postal address"), [])],
        }.WithProvenance(EventModelProvenance.Observed);

        var model = EventModelSetDescriptor.For("shop", [first, second]).Sole!;

        // The observed spelling outranks the declared one that was seen first.
        Assert.Equal(["Order received", "Order received"],
            model.Slices.SelectMany(x => x.EmittedEvents.Concat(x.ConsumedEvents)).Select(x => x.Label));
        // Each slice that uses OrderPlaced gets one label-disagreement hotspot naming the kept and
        // dropped labels.
        const string dropped = "OrderPlaced is labelled \"Order received\" and \"Order placed\" — kept \"Order received\", dropped \"Order placed\". Give it one [EventModelLabel].";
        Assert.All(model.Slices, slice => Assert.Equal(dropped,
            Assert.Single(slice.Hotspots, x => x.Origin == HotspotOrigin.LabelDisagreement).Text));
        // The lookup built from the merged model knows only the kept label.
        var title = EventModelLabelLookup.For(model).ResolveType("Order received");
        Assert.Equal((EventModelTitleResolution.Label, "OrderPlaced"), (title.Resolution, title.Type!.Name));
        // Address appears only in shapes, not in a slice, so its disagreement lands on the model's
        // hotspots.
        Assert.StartsWith("Address is labelled \"Postal address\" and \"Address\"",
            Assert.Single(model.Hotspots, x => x.Origin == HotspotOrigin.LabelDisagreement).Text);
    }

    [Fact]
    public void Labels_are_read_from_types_members_parameters_and_enum_members()
    {
        // Of reads the label from a type, a property or a constructor parameter, and gives null
        // where none is set.
        Assert.Equal("Till receipt", EventModelLabels.Of(typeof(Receipt)));
        Assert.Equal("Paid at", EventModelLabels.Of(typeof(Receipt).GetProperty(nameof(Receipt.PaidAt))!));
        Assert.Equal("Receipt no", EventModelLabels.Of(typeof(Receipt).GetConstructors()[0].GetParameters()[0]));
        Assert.Null(EventModelLabels.Of(typeof(Receipt).GetProperty(nameof(Receipt.Total))!));
        // OfMembers maps only labelled enum members to their labels and gives null for Receipt.
        Assert.Equal(new Dictionary<string, string> { ["Card"] = "By card" }, EventModelLabels.OfMembers(typeof(PaymentMethod)));
        Assert.Null(EventModelLabels.OfMembers(typeof(Receipt)));
    }

    [Fact]
    public void A_same_named_attribute_declared_elsewhere_counts_positional_or_named()
    {
        // Attributes are matched by name, so the copy declared in Elsewhere counts, whether its
        // label is positional or named.
        Assert.Equal("Positional", EventModelLabels.Of(typeof(Elsewhere.Positional)));
        Assert.Equal("Named", EventModelLabels.Of(typeof(Elsewhere.Named)));
        // A blank label falls through to the next attribute of the name.
        Assert.Equal("Second", EventModelLabels.Of(typeof(Elsewhere.BlankFirst)));
        // Two string arguments, neither named label, say nothing.
        Assert.Null(EventModelLabels.Of(typeof(Elsewhere.TwoStrings)));
        // The argument of the parameter named label wins over a named Label.
        Assert.Equal("By parameter", EventModelLabels.Of(typeof(Elsewhere.Both)));
        // The overload over attribute data takes the lone string beside a number as the label.
        Assert.Equal("With a number", EventModelLabels.Of(typeof(Elsewhere.StringAndNumber).GetCustomAttributesData()));
    }
}
