namespace JasperFx.Documents;

/// <summary>
///     Outcome of a document write operation. <see cref="Document"/>
///     carries the stored document when one is available, null otherwise.
/// </summary>
public sealed record DocumentWriteResult(DocumentWriteStatus Status, StoredDocument? Document = null);

/// <summary>What a document write did.</summary>
public enum DocumentWriteStatus
{
    Saved,
    Deleted,
    Undeleted,
    NotFound,
    VersionConflict,
}
