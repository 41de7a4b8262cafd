namespace JasperFx.Documents;

/// <summary>
///     Inputs for <see cref="IDocumentStoreDiagnosticsWriter.SaveDocumentJsonAsync"/>. JSON form for
///     agent ergonomics; the writer inserts/updates the row and returns the resulting version so
///     callers can diff against the pre-save state.
/// </summary>
/// <param name="DocumentTypeName">The .NET type name of the document being saved (used to resolve the mapping).</param>
/// <param name="Id">Target id.</param>
/// <param name="Json">The new body to persist, as raw JSON text.</param>
public sealed record DocumentWriteRequest(
    string DocumentTypeName,
    string Id,
    string Json
)
{
    /// <summary>
    ///     Optimistic-concurrency lineage id. <see langword="null"/> means upsert; a non-null value
    ///     asserts the row currently carries that version.
    /// </summary>
    public string? ExpectedVersion { get; init; }

    /// <summary>Multi-tenant id when the schema is multi-tenanted; <see langword="null"/> for single-tenant.</summary>
    public string? TenantId { get; init; }
}
