using System;

namespace JasperFx.Documents;

/// <summary>
///     A single document row as fetched through <see cref="IDocumentStoreDiagnosticsProvider"/>.
///     <see cref="Json"/> carries the raw JSON so callers can feed it straight back to a save
///     after edits.
/// </summary>
/// <param name="Id">The document identifier (string — even numeric identities surface as their string repr).</param>
/// <param name="Json">The persisted document body as raw JSON text.</param>
public sealed record StoredDocument(
    string Id,
    string Json
)
{
    /// <summary>Concurrency / lineage version, when the document has one.</summary>
    public string? Version { get; init; }

    /// <summary>Last-modified timestamp, when the schema tracks one.</summary>
    public DateTimeOffset? LastModified { get; init; }

    /// <summary>Creation timestamp, when the schema tracks one.</summary>
    public DateTimeOffset? Created { get; init; }

    /// <summary>Owning tenant identifier under a multi-tenanted document store.</summary>
    public string? TenantId { get; init; }

    /// <summary>Soft-delete flag.</summary>
    public bool IsDeleted { get; init; }

    /// <summary>When the row was soft-deleted (paired with <see cref="IsDeleted"/>).</summary>
    public DateTimeOffset? DeletedAt { get; init; }

    /// <summary>Backend-reported document-type tag for multi-type tables.</summary>
    public string? DocumentType { get; init; }
}
