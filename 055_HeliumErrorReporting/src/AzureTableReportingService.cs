using System.Text;
using System.Text.Json;
using Azure;
using Azure.Data.Tables;
using Helium.ErrorReporting.Storage;
using Helium.ErrorReporting.Throttling;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Helium.ErrorReporting.Fingerprinting;

namespace Helium.ErrorReporting;

/// <summary>
///     Writes exceptions and plain messages to Azure Table Storage, grouping identical errors into a
///     single occurrence entry identified by their fingerprint.
/// </summary>
public sealed class AzureTableReportingService : IExceptionReportingService
{
    private readonly TableClient _tableClient;
    private readonly FingerprintThrottleCache _throttle;
    private readonly int _maxStackFrames;
    private readonly int _maxInnerExceptionDepth;
    private readonly ILogger _logger;

    /// <summary>
    ///     Initializes the service with an already-configured <see cref="TableClient" />.
    /// </summary>
    /// <param name="tableClient">The Azure Table client to write to.</param>
    /// <param name="throttle">The fingerprint-based cool-down cache used to suppress repeated writes.</param>
    /// <param name="maxStackFrames">How many non-framework stack frames are used when fingerprinting exceptions.</param>
    /// <param name="maxInnerExceptionDepth">How many levels of inner exceptions are considered when fingerprinting.</param>
    /// <param name="logger">Optional logger. When omitted, internal errors are silently ignored.</param>
    public AzureTableReportingService(
        TableClient tableClient,
        FingerprintThrottleCache throttle,
        int maxStackFrames = 5,
        int maxInnerExceptionDepth = 3,
        ILogger? logger = null)
    {
        _tableClient = tableClient ?? throw new ArgumentNullException(nameof(tableClient));
        _throttle = throttle ?? throw new ArgumentNullException(nameof(throttle));
        _maxStackFrames = maxStackFrames;
        _maxInnerExceptionDepth = maxInnerExceptionDepth;
        _logger = logger ?? NullLogger.Instance;
    }

    /// <inheritdoc />
    public async Task ReportExceptionAsync(
        Exception exception,
        ExceptionReportContext context,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(exception);
        ArgumentNullException.ThrowIfNull(context);

        var fingerprint = ExceptionFingerprinter.Compute(
            exception,
            _maxStackFrames,
            _maxInnerExceptionDepth);

        // The throttle is checked before any table work, so a suppressed repeat is neither written
        // nor counted in OccurrenceCount.
        if (!_throttle.ShouldReport(fingerprint))
        {
            _logger.LogDebug("Exception report for fingerprint {Fingerprint} suppressed by throttle cool-down.", fingerprint);
            return;
        }

        var now = DateTimeOffset.UtcNow;
        // One partition per application per UTC day, e.g. "Shop_20240305"; the same error on the
        // next day starts a new entity with a count of 1.
        var partitionKey = $"{context.ApplicationName}_{now:yyyyMMdd}";
        var typeMessageFingerprint = ExceptionFingerprinter.ComputeTypeAndMessageOnly(exception, _maxInnerExceptionDepth);
        var entity = BuildEntity(exception, context, fingerprint, typeMessageFingerprint, partitionKey, now);

        try
        {
            // Exceptions without a usable stack trace (such as plain message reports) cannot be
            // grouped by a stack-trace-aware fingerprint, so they are merged into the latest
            // already-logged report in the same partition that shares their type/message
            // fingerprint, when such a report exists.
            if (string.IsNullOrEmpty(
                    ExceptionFingerprinter.NormalizeStackTrace(
                        exception.StackTrace,
                        _maxStackFrames)))
            {
                // The null-forgiving operator assumes ComputeTypeAndMessageOnly returns a value
                // whenever the stack trace is empty.
                var existing = await FindLatestByTypeMessageFingerprintAsync(
                    partitionKey,
                    typeMessageFingerprint!,
                    cancellationToken).ConfigureAwait(false);

                if (existing is not null)
                {
                    await IncrementOccurrenceAsync(existing, context, now, cancellationToken)
                        .ConfigureAwait(false);
                    return;
                }
            }

            try
            {
                // RowKey is the fingerprint, so a second insert of the same error in the same
                // partition fails with 409 rather than creating a duplicate.
                await _tableClient.AddEntityAsync(entity, cancellationToken).ConfigureAwait(false);
            }
            catch (RequestFailedException conflict) when (conflict.Status == 409)
            {
                // Someone else may have created it concurrently - update instead of failing.
                await IncrementOccurrenceAsync(partitionKey, fingerprint, context, now, cancellationToken)
                    .ConfigureAwait(false);
            }
        }
        catch (Exception writeException)
        {
            // Every storage failure, including the conflict path and exhausted retries, is only
            // logged, so reporting never throws into the caller after the argument checks.
            _logger.LogWarning(writeException, "Failed to write exception report to Azure Table Storage for fingerprint {Fingerprint}.", fingerprint);
        }
    }

    /// <inheritdoc />
    public Task ReportMessageAsync(
        string message,
        ExceptionReportContext context,
        ExceptionReportSeverity severity = ExceptionReportSeverity.Warning,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(message);
        ArgumentNullException.ThrowIfNull(context);

        return ReportExceptionAsync(
            new ExceptionReportMessage(message, severity),
            context,
            cancellationToken);
    }

    private async Task IncrementOccurrenceAsync(
        string partitionKey,
        string fingerprint,
        ExceptionReportContext context,
        DateTimeOffset occurredAt,
        CancellationToken cancellationToken)
    {
        // Retry a couple of times in case another producer updates the entity concurrently
        // and changes its ETag between our read and write.
        for (var attempt = 0; attempt <= 2; attempt++)
        {
            try
            {
                // Each attempt re-reads the entity so the update carries its current ETag.
                var response = await _tableClient
                    .GetEntityAsync<ExceptionReportEntity>(
                        partitionKey,
                        fingerprint,
                        cancellationToken: cancellationToken)
                    .ConfigureAwait(false);

                await IncrementOccurrenceAsync(response.Value!, context, occurredAt, cancellationToken)
                    .ConfigureAwait(false);

                return;
            }
            catch (RequestFailedException exception) when (exception.Status == 412 && attempt < 2)
            {
                // Concurrency conflict - retry with the freshly fetched entity.
            }
        }
    }

    private async Task IncrementOccurrenceAsync(
        ExceptionReportEntity entity,
        ExceptionReportContext context,
        DateTimeOffset occurredAt,
        CancellationToken cancellationToken)
    {
        // The entity is updated in place and sent with its ETag, so a concurrent change makes the
        // update fail with 412 instead of losing a count.
        entity.OccurrenceCount++;
        entity.LastOccurredAt = occurredAt;
        entity.ApplicationVersion = context.ApplicationVersion;
        // Tags from the latest occurrence replace earlier ones; an empty or missing tag set clears
        // the stored tags.
        entity.TagsJson = context.Tags is { Count: > 0 } tags
            ? JsonSerializer.Serialize(tags)
            : null;

        // A new occurrence reopens a resolved or ignored issue.
        if (entity.Status is "Resolved"
            or "Ignored")
        {
            entity.Status = "Open";
            entity.ClosedAt = null;
            entity.ClosedBy = null;
        }

        // Replace mode writes the whole entity, so properties set to null are removed, while the
        // ETag makes the write conditional.
        await _tableClient
            .UpdateEntityAsync(
                entity,
                entity.ETag,
                TableUpdateMode.Replace,
                cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    ///     Finds the most recently occurred, already-logged report that shares the given type/message
    ///     fingerprint, restricted to the same partition. Returns <c>null</c> when no such report has
    ///     been logged yet.
    /// </summary>
    private async Task<ExceptionReportEntity?> FindLatestByTypeMessageFingerprintAsync(
        string partitionKey,
        string typeMessageFingerprint,
        CancellationToken cancellationToken)
    {
        // Both values are quoted and escaped because the partition key contains the application
        // name, which may hold a single quote.
        var filter = "PartitionKey eq " + EscapeODataStringLiteral(partitionKey)
                     + " and TypeMessageFingerprint eq " + EscapeODataStringLiteral(typeMessageFingerprint);

        ExceptionReportEntity? latest = null;

        // All matches in the partition are scanned to find the newest, so cost grows with the
        // number of such reports that day.
        await foreach (var entity in _tableClient
                           .QueryAsync<ExceptionReportEntity>(filter, cancellationToken: cancellationToken)
                           .ConfigureAwait(false))
        {
            // With equal LastOccurredAt values the first entity returned is kept.
            if (latest is null || entity.LastOccurredAt > latest.LastOccurredAt)
            {
                latest = entity;
            }
        }

        return latest;
    }

    /// <summary>
    ///     Escapes a value for use inside an OData single-quoted string literal.
    /// </summary>
    private static string EscapeODataStringLiteral(string value)
        => "'" + value.Replace("'", "''") + "'";

    private static ExceptionReportEntity BuildEntity(
        Exception exception,
        ExceptionReportContext context,
        string fingerprint,
        string? typeMessageFingerprint,
        string partitionKey,
        DateTimeOffset now)
    {
        var entity = new ExceptionReportEntity
        {
            PartitionKey = partitionKey,
            RowKey = fingerprint,
            FingerprintHash = fingerprint,
            TypeMessageFingerprint = typeMessageFingerprint
        };

        // FullName can be null for some types, so the short name is the fallback.
        entity.ExceptionTypeFullName = exception.GetType().FullName ?? exception.GetType().Name;
        entity.Message = exception.Message;
        entity.StackTrace = BuildFullStackTrace(exception);
        entity.InnerExceptionSummary = BuildInnerExceptionSummary(exception);
        entity.ApplicationName = context.ApplicationName;
        entity.ApplicationVersion = context.ApplicationVersion;
        entity.Environment = context.Environment;
        entity.MachineName = context.MachineName;
        entity.UserId = context.UserId;
        entity.UserName = context.UserName;
        entity.TagsJson = context.Tags is { Count: > 0 } tags
            ? JsonSerializer.Serialize(tags)
            : null;
        entity.FirstOccurredAt = now;
        entity.LastOccurredAt = now;
        entity.OccurrenceCount = 1;
        entity.Status = "Open";

        return entity;
    }

    private static string BuildFullStackTrace(Exception exception)
    {
        var builder = new StringBuilder();

        // The outer exception comes first, then each inner exception separated by a marker line; a
        // null StackTrace adds an empty line.
        for (var current = exception; current is not null; current = current.InnerException)
        {
            if (builder.Length > 0)
            {
                builder.AppendLine("--- Inner Exception ---");
            }

            builder.AppendLine($"{current.GetType().FullName}: {current.Message}");
            builder.AppendLine(current.StackTrace);
        }

        return builder.ToString();
    }

    private static string? BuildInnerExceptionSummary(Exception exception)
    {
        var parts = new List<string>();

        // The outer exception is excluded; e.g. A wrapping B wrapping C gives "B: msgB -> C:
        // msgC", and no inner exceptions gives null.
        for (var inner = exception.InnerException; inner is not null; inner = inner.InnerException)
        {
            parts.Add(inner.GetType().Name + ": " + inner.Message);
        }

        return parts.Count > 0 ? string.Join(" -> ", parts) : null;
    }
}
