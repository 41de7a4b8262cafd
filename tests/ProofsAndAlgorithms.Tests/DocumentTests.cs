/*
 * Checks the document-store contracts. A minimal in-memory IDocumentStoreDiagnosticsWriter
 * supplies only save and delete, and the facts show how it versions documents and that the
 * interface's other members refuse by name. The file also checks the message and data of
 * DocumentCriteriaNotSupportedException and the NewestFirst metadata order.
 */
using JasperFx.Documents;

namespace ProofsAndAlgorithms.Tests;

public class DocumentTests
{
    /// <summary>A store's writer that implements only what the contract requires, over a dictionary.</summary>
    private sealed class MemoryWriter : IDocumentStoreDiagnosticsWriter
    {
        /// <summary>
        /// Keyed by type name and id joined with a slash, so equal ids of different types stay
        /// apart.
        /// </summary>
        private readonly Dictionary<string, StoredDocument> _documents = new();

        public Uri Subject { get; } = new("memory://documents");

        public Task<DocumentWriteResult> SaveDocumentJsonAsync(DocumentWriteRequest request, CancellationToken token = default)
        {
            var key = request.DocumentTypeName + "/" + request.Id;
            // With ExpectedVersion set, a missing document (null version) or a different version
            // is a conflict, and nothing is written.
            if (request.ExpectedVersion is not null && _documents.GetValueOrDefault(key)?.Version != request.ExpectedVersion)
            {
                return Task.FromResult(new DocumentWriteResult(DocumentWriteStatus.VersionConflict));
            }

            // Versions are decimal strings counting up from 1. A new document parses 0 and stores
            // 1, and the next save of it stores 2.
            var version = (int.Parse(_documents.GetValueOrDefault(key)?.Version ?? "0") + 1).ToString();
            _documents[key] = new StoredDocument(request.Id, request.Json) { Version = version, TenantId = request.TenantId };
            return Task.FromResult(new DocumentWriteResult(DocumentWriteStatus.Saved, _documents[key]));
        }

        /// <summary>
        /// A removed document is reported with IsDeleted set on a copy; an absent key gives
        /// NotFound with no document.
        /// </summary>
        public Task<DocumentWriteResult> DeleteDocumentAsync(DocumentDeleteRequest request, CancellationToken token = default) =>
            Task.FromResult(_documents.Remove(request.DocumentTypeName + "/" + request.Id, out var removed)
                ? new DocumentWriteResult(DocumentWriteStatus.Deleted, removed with { IsDeleted = true })
                : new DocumentWriteResult(DocumentWriteStatus.NotFound));
    }

    [Fact]
    public async Task A_writer_without_the_later_members_says_so_by_name()
    {
        // Typed as the interface so that calls reach its default members, which MemoryWriter does
        // not implement.
        IDocumentStoreDiagnosticsWriter writer = new MemoryWriter();

        var saved = await writer.SaveDocumentJsonAsync(new DocumentWriteRequest("Order", "1", "{}"));
        Assert.Equal((DocumentWriteStatus.Saved, "1"), (saved.Status, saved.Document!.Version!));
        // The stored version is 1, so expecting 7 conflicts.
        Assert.Equal(DocumentWriteStatus.VersionConflict,
            (await writer.SaveDocumentJsonAsync(new DocumentWriteRequest("Order", "1", "{}") { ExpectedVersion = "7" })).Status);
        Assert.Equal(DocumentWriteStatus.Deleted, (await writer.DeleteDocumentAsync(new DocumentDeleteRequest("Order", "1"))).Status);
        // The second delete finds nothing, and its result equals a fresh NotFound result by value.
        Assert.Equal(new DocumentWriteResult(DocumentWriteStatus.NotFound), await writer.DeleteDocumentAsync(new DocumentDeleteRequest("Order", "1")));

        // The unimplemented members throw NotSupportedException. Its message starts with the
        // implementing type's full name and the member it lacks.
        var undelete = await Assert.ThrowsAsync<NotSupportedException>(() => writer.UndeleteDocumentAsync(new DocumentUndeleteRequest("Order", "1")));
        Assert.StartsWith(typeof(MemoryWriter).FullName + " does not implement IDocumentStoreDiagnosticsWriter.UndeleteDocumentAsync,", undelete.Message);
        var preview = await Assert.ThrowsAsync<NotSupportedException>(() => writer.PreviewDocumentJsonAsync(new DocumentWriteRequest("Order", "1", "{}")));
        Assert.StartsWith(typeof(MemoryWriter).FullName + " does not implement IDocumentStoreDiagnosticsWriter.PreviewDocumentJsonAsync,", preview.Message);
    }

    [Fact]
    public void A_criteria_refusal_names_the_criterion_and_where_it_stood()
    {
        var inner = new FormatException();
        var refusal = new DocumentCriteriaNotSupportedException("total != 3", "operator '!=' is not yet supported", inner) { Position = 2 };

        // The message joins the criterion and the reason.
        Assert.Equal("The document query criterion 'total != 3' is not supported: operator '!=' is not yet supported", refusal.Message);
        Assert.Equal(("total != 3", 2), (refusal.Criterion, refusal.Position!.Value));
        Assert.Same(inner, refusal.InnerException);
        Assert.IsAssignableFrom<NotSupportedException>(refusal);
        // Position is null unless set.
        Assert.Null(new DocumentCriteriaNotSupportedException("x", "y").Position);
    }

    [Fact]
    public void Newest_first_orders_by_last_modified_descending()
    {
        Assert.Equal(new DocumentMetadataOrder(DocumentMetadataField.LastModified, Descending: true), DocumentMetadataOrder.NewestFirst);
        // Descending defaults to false.
        Assert.False(new DocumentMetadataOrder(DocumentMetadataField.Id).Descending);
    }
}
