using System.Text.Json.Serialization;
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// The envelope of an executable specification: one feature, or one scenario within it,
/// identified by <see cref="Identity" /> in the form "feature/scenario".
/// </summary>
public sealed record SpecificationDescriptor
{
    private readonly SpecificationBody? _body;
    private readonly string? _rule;

    /// <summary>
    /// The parameter names match the property names so System.Text.Json can bind them. A null
    /// ResolvedTypes is stored as an empty list.
    /// </summary>
    [JsonConstructor]
    public SpecificationDescriptor(string Identity, IReadOnlyList<TypeDescriptor>? ResolvedTypes)
    {
        this.Identity = Identity;
        this.ResolvedTypes = ResolvedTypes ?? [];
    }

    /// <summary>The scenario identity. Mandatory.</summary>
    public string Identity { get; init; }

    public SpecificationDescriptor(string identity) : this(identity, [])
    {
    }

    /// <summary>Resolved input types, when the producing realization could.</summary>
    public IReadOnlyList<TypeDescriptor> ResolvedTypes { get; init; }

    /// <summary>
    /// The scenario body. When <see cref="Rule" /> is set, the returned body carries it as its rule.
    /// </summary>
    public SpecificationBody? Body
    {
        get
        {
            // Keep Body.Rule and Rule in agreement by construction: the explicit Rule
            // claim wins whenever it is set and differs from whatever text the
            // envelope’s Body carried.
            // The check is ordinal and case-sensitive. A copy is made only when the rules differ;
            // otherwise the stored body is returned. With no envelope Rule, the body's own rule is
            // kept unchanged.
            return _body != null && _rule != null && !string.Equals(_body.Rule, _rule, StringComparison.Ordinal)
                ? _body with { Rule = _rule }
                : _body;
        }

        init => _body = value;
    }

    /// <summary>
    /// Which business rule this scenario is about. Stored in normal form.
    /// </summary>
    public string? Rule
    {
        get => _rule;
        // The rule is normalized once, on init, so Body and ClaimedRule both see the normal form.
        init => _rule = RuleDescriptor.Normalize(value);
    }

    /// <summary>The normalized rule claim this scenario makes: envelope <see cref="Rule" />, else inside <see cref="Body" />. In normal form.</summary>
    [JsonIgnore]
    public string? ClaimedRule => _rule ?? RuleDescriptor.Normalize(_body?.Rule);

    /// <summary>The feature part of <see cref="Identity" /> — everything before the first slash.</summary>
    [JsonIgnore]
    public string Feature
    {
        get
        {
            // Only the first slash splits: "orders/place/again" gives feature "orders" and
            // scenario "place/again". With no slash, Feature is the whole Identity and Scenario is
            // null. "orders/" gives an empty scenario.
            var seam = Identity.IndexOf('/');
            return seam >= 0 ? Identity[..seam] : Identity;
        }
    }

    /// <summary>The part after the feature slash, when there is one.</summary>
    [JsonIgnore]
    public string? Scenario
    {
        get
        {
            var seam = Identity.IndexOf('/');
            return seam >= 0 ? Identity[(seam + 1)..] : null;
        }
    }

    public void Deconstruct(out string Identity, out IReadOnlyList<TypeDescriptor> ResolvedTypes)
    {
        Identity = this.Identity;
        ResolvedTypes = this.ResolvedTypes;
    }
}
