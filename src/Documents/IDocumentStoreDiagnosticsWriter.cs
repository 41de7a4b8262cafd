using System;
using System.Threading;
using System.Threading.Tasks;

namespace JasperFx.Documents;

/// <summary>
///     Diagnostic-plane write contract for agent-driven workflows. Mutations made by diagnostic
///     tooling go through this interface rather than the public CRUD path, so the origin of every
///     change can be recorded distinctly from application code.
/// </summary>
public interface IDocumentStoreDiagnosticsWriter
{
    /// <summary>
    ///     The diagnostic endpoint Uri this writer is attached to.
    /// </summary>
    public Uri Subject { get; }

    /// <summary>
    ///     Save (insert or update) a document by raw JSON. Returns the write result so callers can
    ///     diff against pre-save state.
    /// </summary>
    public Task<DocumentWriteResult> SaveDocumentJsonAsync(
        DocumentWriteRequest request,
        CancellationToken token = default);

    /// <summary>
    ///     Delete a document by identifier.
    /// </summary>
    public Task<DocumentWriteResult> DeleteDocumentAsync(
        DocumentDeleteRequest request,
        CancellationToken token = default);

    /// <summary>
    ///     Reverses a soft-delete on the document table, restoring the document to its visible
    ///     state. Store backends that don't implement it raise
    ///     <see cref="NotSupportedException"/> from the default body.
    /// </summary>
    public Task<DocumentWriteResult> UndeleteDocumentAsync(
        DocumentUndeleteRequest request,
        CancellationToken token = default)
        => throw new NotSupportedException(
            $"{GetType().FullName} does not implement {nameof(IDocumentStoreDiagnosticsWriter)}.{nameof(UndeleteDocumentAsync)}, " +
            "which was added in JasperFx 2.93. The store was built against an older JasperFx; " +
            "upgrade the store package to a version built against JasperFx 2.93 or later.");

    /// <summary>
    ///     Returns the SQL that <see cref="SaveDocumentJsonAsync"/> would execute for the given
    ///     request — without executing it. The default implementation throws
    ///     <see cref="NotSupportedException"/>.
    /// </summary>
    /// <param name="request">The write request the consumer intends to apply.</param>
    /// <param name="token">Cancellation token.</param>
    /// <returns>The SQL text that <see cref="SaveDocumentJsonAsync"/> would have executed.</returns>
    public Task<string> PreviewDocumentJsonAsync(
        DocumentWriteRequest request,
        CancellationToken token = default)
        => throw new NotSupportedException(
            $"{GetType().FullName} does not implement {nameof(IDocumentStoreDiagnosticsWriter)}.{nameof(PreviewDocumentJsonAsync)}, " +
            "which was added in JasperFx 2.94 alongside the \"testAll\" repository-mutation flag. " +
            "The store was built against an older JasperFx; either upgrade the store package to a " +
            "version built against JasperFx 2.94 or later, or omit \"testAll\" / pass \"persist\": false " +
            "without \"testAll\" to fall back to the public-path dry-run that does not exercise the " +
            "strategy UPSERT.");
}
