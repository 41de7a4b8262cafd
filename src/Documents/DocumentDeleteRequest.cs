namespace JasperFx.Documents;

/// <summary>
///     Request command to delete a single document, optionally checked against an
///     expected version and scoped to a tenant.
/// </summary>
public sealed record DocumentDeleteRequest(string DocumentTypeName, string Id)
{
    /// <summary>
    /// Null means the request carries no expected version.
    /// </summary>
    public string? ExpectedVersion { get; init; }
    public string? TenantId { get; init; }
}
