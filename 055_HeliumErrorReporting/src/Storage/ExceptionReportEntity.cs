namespace Helium.ErrorReporting.Storage;

using Azure;
using Azure.Data.Tables;

/// <summary>
/// One grouped error in Azure Table Storage: the partition is the application and UTC day, the row
/// key the fingerprint, and repeats raise <see cref="OccurrenceCount"/>.
/// </summary>
public sealed class ExceptionReportEntity : ITableEntity
{
    public string PartitionKey { get; set; } = string.Empty;
    public string RowKey { get; set; } = string.Empty;
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }

    public string? FingerprintHash { get; set; }
    public string? TypeMessageFingerprint { get; set; }
    public string? ExceptionTypeFullName { get; set; }
    public string? Message { get; set; }
    public string? StackTrace { get; set; }
    public string? InnerExceptionSummary { get; set; }
    public string? ApplicationName { get; set; }
    public string? ApplicationVersion { get; set; }
    public string? Environment { get; set; }
    public string? MachineName { get; set; }
    public string? UserId { get; set; }
    public string? UserName { get; set; }
    public string? TagsJson { get; set; }
    public string? LogTail { get; set; }
    public DateTimeOffset FirstOccurredAt { get; set; }
    public DateTimeOffset LastOccurredAt { get; set; }
    public int OccurrenceCount { get; set; }

    /// <summary>"Open", "Resolved" or "Ignored"; a new occurrence reopens a closed group.</summary>
    public string? Status { get; set; }
    public DateTimeOffset? ClosedAt { get; set; }
    public string? ClosedBy { get; set; }
}
