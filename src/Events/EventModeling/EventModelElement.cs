namespace JasperFx.Events.EventModeling;

/// <summary>
/// The identities of the elements — the boxes — a model's slices are drawn with.
/// </summary>
public static class EventModelElement
{
    /// <summary>
    /// The id of the element of <paramref name="kind"/> for the type <paramref name="fullName"/>
    /// on the slice <paramref name="sliceName"/>: the same three values mint the same id, and
    /// any other three a different one.
    /// </summary>
    public static string IdFor(string sliceName, EventModelElementKind kind, string fullName) =>
        // The slice name's length keeps a name holding the separator from running into the kind.
        $"{sliceName.Length}:{sliceName}/{kind}/{fullName}";
}
