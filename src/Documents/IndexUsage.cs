using System;

namespace JasperFx.Documents;

/// <summary>
///     Statistics for a single index on a document table. Surfaced by
///     <see cref="IDocumentStoreDiagnosticsProvider"/> so diagnostic tooling can flag missing or
///     unused indexes.
/// </summary>
/// <param name="Name">
///     The index name (e.g., <c>pk_seasons</c>, <c>idx_seasons_year</c>).
/// </param>
/// <param name="Definition">
///     The full <c>CREATE [UNIQUE] INDEX …</c> clause. Useful for seeing functional indexes,
///     partial filters (<c>WHERE …</c>), and operator classes.
/// </param>
/// <param name="IsUnique">
///     <see langword="true"/> for <c>UNIQUE</c> indexes — including the primary-key index.
/// </param>
/// <param name="IsPrimaryKey">
///     <see langword="true"/> for the index that backs the table's primary-key constraint.
/// </param>
/// <param name="SizeBytes">
///     On-disk size of the index in bytes. <see langword="null"/> when the database did not report
///     a size.
/// </param>
/// <param name="Scans">
///     Number of index scans recorded since the last statistics reset. <c>null</c> when the
///     database has no statistics yet.
/// </param>
/// <param name="LastUsed">
///     The most-recent timestamp recorded for this index being used by a query.
///     <see langword="null"/> when the backend has no recorded last-used timestamp yet.
/// </param>
/// <param name="WritesSinceWindowStart">
///     The number of writes recorded against the table since the last statistics reset.
///     <see langword="null"/> when the backend does not report it.
/// </param>
public sealed record IndexUsage(
    string Name,
    string Definition,
    bool IsUnique,
    bool IsPrimaryKey,
    long? SizeBytes,
    long? Scans,
    DateTimeOffset? LastUsed,
    long? WritesSinceWindowStart
);
