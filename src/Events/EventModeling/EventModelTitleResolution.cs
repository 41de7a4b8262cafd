namespace JasperFx.Events.EventModeling;

/// <summary>How a title resolved against the labels and names an <see cref="EventModelLabelLookup"/> knows.</summary>
public enum EventModelTitleResolution
{
    /// <summary>Nothing carries a label, and no name matched.</summary>
    NotLabelled,

    /// <summary>Exactly one label matched.</summary>
    Label,

    /// <summary>No label matched, and a name did.</summary>
    Name,

    /// <summary>Several labels matched.</summary>
    Ambiguous,

    /// <summary>Labels exist, and neither one nor a name matched.</summary>
    Unmatched,
}
