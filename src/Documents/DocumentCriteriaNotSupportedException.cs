using System;

namespace JasperFx.Documents;

/// <summary>
///     Thrown when a document query criterion uses a feature the backend's parser does not
///     support. The message names the offending criterion verbatim.
/// </summary>
/// <param name="criterion">The offending raw criterion text.</param>
/// <param name="reason">A short explanation, e.g. <c>"operator '!=' is not yet supported"</c>.</param>
/// <param name="inner">Optional inner exception.</param>
public class DocumentCriteriaNotSupportedException(string criterion, string reason, Exception? inner = null)
    : NotSupportedException($"The document query criterion '{criterion}' is not supported: {reason}", inner)
{
    /// <summary>The offending criterion text.</summary>
    public string Criterion { get; } = criterion;

    /// <summary>
    ///     Zero-based position of the offending criterion within the original criteria, or
    ///     <see langword="null"/> when it is not known.
    /// </summary>
    public int? Position { get; init; }
}
