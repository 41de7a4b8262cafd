namespace JasperFx.Events.EventModeling;

/// <summary>
/// The event models of a whole service gathered together — one <see cref="EventModelDescriptor"/>
/// per named model — and how the overview chooses between showing them, merging them, or choosing
/// between them.
/// </summary>
public sealed record EventModelSetDescriptor(
    /// <summary>
    /// The name the service was built under.
    /// </summary>
    string ServiceName,
    /// <summary>
    /// The models, in the order <see cref="EventModelDescriptor.GroupByName"/> yields them.
    /// </summary>
    IReadOnlyList<EventModelDescriptor> Models)
{
    /// <summary>
    /// The models, never <c>null</c>.
    /// </summary>
    public IReadOnlyList<EventModelDescriptor> Models { get; init; } = Models ?? Array.Empty<EventModelDescriptor>();

    /// <summary>
    /// Gather a set from the models recorded during a collection run.
    /// </summary>
    public static EventModelSetDescriptor For(
        string serviceName,
        IEnumerable<EventModelDescriptor> descriptors) =>
        new(serviceName, EventModelDescriptor.GroupByName(descriptors));

    /// <summary>
    /// The model named, or <c>null</c> when there is none.
    /// </summary>
    public EventModelDescriptor? Find(string name) =>
        Models.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.Ordinal));

    /// <summary>
    /// The single model, when there is exactly one.
    /// </summary>
    public EventModelDescriptor? Sole => Models.Count == 1 ? Models[0] : null;

    /// <summary>
    /// Whether there are several models.
    /// </summary>
    public bool IsAmbiguous => Models.Count > 1;

    /// <summary>
    /// The models merged into one. When there are several, the merged model also carries a
    /// model-collapse hotspot naming them, so the merge is disclosed.
    /// </summary>
    public EventModelDescriptor Collapse(string? name = null)
    {
        // Merge runs even for one model or none, under the service name unless another name is
        // given.
        var merged = EventModelDescriptor.Merge(name ?? ServiceName, Models);

        // With one model or none, nothing was collapsed, so no hotspot is added.
        if (!IsAmbiguous) return merged;

        // The merged model's own hotspots are kept, and the collapse hotspot is appended after
        // them.
        return merged with
        {
            Hotspots = [..merged.Hotspots, HotspotDescriptor.ModelCollapse(ServiceName, Models.Select(x => x.Name))],
        };
    }
}
