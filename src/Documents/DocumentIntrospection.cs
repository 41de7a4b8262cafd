using System;
using System.Collections.Generic;

namespace JasperFx.Documents;

/// <summary>
///     One ordering term: a <see cref="DocumentMetadataField"/> paired with a sort direction.
///     Several of these compose a multi-column ORDER BY clause. Ascending is the default and
///     matches <c>ORDER BY col ASC</c> in SQL.
/// </summary>
public sealed record DocumentMetadataOrder(DocumentMetadataField Field, bool Descending = false)
{
    /// <summary>The most common order — newest first by <see cref="DocumentMetadataField.LastModified"/>.</summary>
    public static DocumentMetadataOrder NewestFirst { get; } =
        new(DocumentMetadataField.LastModified, Descending: true);
}

/// <summary>
///     A query's engine execution plan (<c>EXPLAIN</c> / <c>EXPLAIN ANALYZE</c> on Postgres)
///     — the plan text plus the row counts and index choices it reports.
/// </summary>
/// <param name="Engine">
///     Which engine produced the plan, e.g. <c>"Postgres"</c>, <c>"SqlServer"</c>, <c>"Sqlite"</c>,
///     or <c>"MongoDb"</c>.
/// </param>
/// <param name="PlanText">
///     The raw plan as the engine emitted it.
/// </param>
public sealed record DocumentQueryPlan(
    string Engine,
    string PlanText)
{
    /// <summary>
    ///     Rows the engine examined, when it reports one; null otherwise.
    /// </summary>
    public long? RowsExamined { get; init; }

    /// <summary>
    ///     Rows the query returned, either observed or estimated; null when unavailable.
    /// </summary>
    public long? RowsReturned { get; init; }

    /// <summary>
    ///     Index names collected from the plan's scan nodes.
    /// </summary>
    public IReadOnlyList<string>? IndexesUsed { get; init; }

    /// <summary>
    ///     True when the plan contains a full table scan. Null for engines whose plan output
    ///     can't be classified reliably.
    /// </summary>
    public bool? ScansTable { get; init; }

    /// <summary>
    ///     True when the plan ran the query and reports observed row counts; false for an
    ///     estimated plan.
    /// </summary>
    public bool IsActual { get; init; }
}

/// <summary>
///     Per-document-index observed-call summary: the engine's observation window and
///     per-index hit counts. Different engines populate different subsets of these fields.
/// </summary>
/// <param name="DocumentTypeName">
///     Short type name of the document type these counts apply to.
/// </param>
/// <param name="Engine">
///     Which engine produced this view, e.g. <c>SqlServer</c> or <c>MongoDb</c>.
/// </param>
/// <param name="WindowStart">
///     Timestamp the engine's observation window began, or null when the engine doesn't
///     report one.
/// </param>
/// <param name="Note">
///     Free-form notes the provider wants surfaced verbatim.
/// </param>
/// <param name="Indexes">
///     Per-index hit counts. Empty list is meaningful — it reports the absence
///     of any index hits in the observed window.
/// </param>
public sealed record DocumentIndexUsage(
    string DocumentTypeName,
    string Engine,
    DateTimeOffset? WindowStart,
    string? Note,
    IReadOnlyList<IndexUsage> Indexes);

/// <summary>The metadata columns a <see cref="StoredDocument"/> carries.</summary>
public enum DocumentMetadataField
{
    Id,
    Version,
    LastModified,
    Created,
    TenantId,
    IsDeleted,
    DeletedAt,
    DocumentType,
}
