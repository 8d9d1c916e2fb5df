/*
 * Records exception reports in an Azure table, keeping one row per fingerprint per application per
 * UTC day and counting repeats rather than storing duplicates. SaveAsync first handles payloads
 * without a stack trace: it looks for the newest row in today's partition with the same
 * type-and-message fingerprint and increments that row. Otherwise it inserts a new row keyed by
 * the fingerprint, and a conflict on insert sends it to re-read that row and increment it. Every
 * increment replaces the entity conditioned on its ETag. A recurrence reopens a Resolved or
 * Ignored row.
 */
using System.Text.Json;

using Azure;
using Azure.Data.Tables;

namespace Helium.ErrorReporting.Storage;

/// <summary>
/// Persists accepted exception payloads as grouped table entities.
/// </summary>
public sealed class ExceptionReportStore
{
    private readonly TableClient _tableClient;
    private readonly TimeProvider _timeProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExceptionReportStore"/> class.
    /// </summary>
    public ExceptionReportStore(TableClient tableClient, TimeProvider? timeProvider = null)
    {
        _tableClient = tableClient ?? throw new ArgumentNullException(nameof(tableClient));
        _timeProvider = timeProvider ?? TimeProvider.System;
    }

    /// <summary>
    /// Stores one report by incrementing grouped occurrence counters.
    /// </summary>
    public async Task SaveAsync(ExceptionReportPayload payload, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(payload);

        var now = _timeProvider.GetUtcNow();
        // GetUtcNow has a zero offset, so the yyyyMMdd part is the UTC date and grouping restarts
        // at each UTC midnight.
        var partitionKey = $"{payload.ApplicationName}_{now:yyyyMMdd}";

        // Stack-less payloads dedupe by (type, message).
        if (!payload.HasStackTrace)
        {
            // This match ignores the row key, so a stack-less report can be counted on a row whose
            // own Fingerprint differs.
            var latest = await FindLatestByTypeMessageFingerprintAsync(partitionKey, payload.TypeMessageFingerprint, cancellationToken).ConfigureAwait(false);
            if (latest is not null)
            {
                await IncrementOccurrenceAsync(latest, payload, now, cancellationToken).ConfigureAwait(false);
                return;
            }
        }

        var alreadyExists = false;
        try
        {
            // RowKey is the payload fingerprint, so a second report with the same fingerprint on
            // the same day collides here.
            await _tableClient.AddEntityAsync(BuildEntity(payload, partitionKey, now), cancellationToken).ConfigureAwait(false);
        }
        catch (RequestFailedException exception) when (exception.Status == 409)
        {
            // Status 409 means a row with this partition and row key already exists. Any other
            // storage failure propagates to the caller.
            alreadyExists = true;
        }

        if (alreadyExists)
        {
            // This overload re-reads the existing row by its keys before incrementing it.
            await IncrementOccurrenceAsync(partitionKey, payload, now, cancellationToken).ConfigureAwait(false);
        }
    }

    private async Task IncrementOccurrenceAsync(string partitionKey, ExceptionReportPayload payload, DateTimeOffset occurredAt, CancellationToken cancellationToken)
    {
        // Allows three tries (attempts 0, 1 and 2). The filter below stops catching on attempt 2,
        // so a third 412 reaches the caller.
        for (var attempt = 0; attempt <= 2; attempt++)
        {
            try
            {
                // Fetching again on each try picks up the latest ETag after another writer's
                // update.
                var existing = await _tableClient.GetEntityAsync<ExceptionReportEntity>(partitionKey, payload.Fingerprint, cancellationToken: cancellationToken)
                    .ConfigureAwait(false);

                await IncrementOccurrenceAsync(existing.Value, payload, occurredAt, cancellationToken).ConfigureAwait(false);
                return;
            }
            catch (RequestFailedException exception) when (exception.Status == 412 && attempt < 2)
            {
            }
        }
    }

    /// <summary>
    /// Mutates the given entity in place. A stale ETag makes the update fail with 412, and only the
    /// key-based overload retries that.
    /// </summary>
    private async Task IncrementOccurrenceAsync(ExceptionReportEntity entity, ExceptionReportPayload payload, DateTimeOffset occurredAt, CancellationToken cancellationToken)
    {
        entity.OccurrenceCount++;
        entity.LastOccurredAt = occurredAt;
        entity.ApplicationVersion = payload.ApplicationVersion;
        // The stored tags are overwritten, not merged. Null or empty tags clear TagsJson.
        entity.TagsJson = SerializeTags(payload.Tags);
        // A null tail leaves the previously stored tail in place.
        if (payload.LogTail is not null)
        {
            // The latest occurrence's tail wins.
            entity.LogTail = payload.LogTail;
        }

        if (entity.Status is "Resolved" or "Ignored")
        {
            entity.Status = "Open";
            entity.ClosedAt = null;
            entity.ClosedBy = null;
        }

        // Replace mode rewrites every property. Passing the ETag makes the write conditional on
        // the row being unchanged since it was read.
        await _tableClient.UpdateEntityAsync(entity, entity.ETag, TableUpdateMode.Replace, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Finds the most recent row with the given type+message fingerprint in the partition, if any,
    /// picking the newest by <see cref="ExceptionReportEntity.LastOccurredAt"/> in memory.
    /// </summary>
    private async Task<ExceptionReportEntity?> FindLatestByTypeMessageFingerprintAsync(string partitionKey, string typeMessageFingerprint, CancellationToken cancellationToken)
    {
        // Both values are quoted through the escaper, so a value such as O'Brien becomes
        // 'O''Brien' in the filter.
        var filter = $"PartitionKey eq {EscapeODataStringLiteral(partitionKey)} and {nameof(ExceptionReportEntity.TypeMessageFingerprint)} eq {EscapeODataStringLiteral(typeMessageFingerprint)}";

        ExceptionReportEntity? latest = null;
        await foreach (var candidate in _tableClient.QueryAsync<ExceptionReportEntity>(filter, cancellationToken: cancellationToken).ConfigureAwait(false))
        {
            // The strict comparison keeps the first candidate returned when two rows share the
            // same LastOccurredAt.
            if (latest is null || candidate.LastOccurredAt > latest.LastOccurredAt)
            {
                latest = candidate;
            }
        }

        return latest;
    }

    private static string EscapeODataStringLiteral(string value)
    {
        return $"'{value.Replace("'", "''", StringComparison.Ordinal)}'";
    }

    /// <summary>
    /// Returns null rather than "{}" for missing or empty tags, so such rows carry no tag JSON.
    /// </summary>
    private static string? SerializeTags(IReadOnlyDictionary<string, string>? tags)
    {
        if (tags is null || tags.Count <= 0)
        {
            return null;
        }

        return JsonSerializer.Serialize(tags);
    }

    /// <summary>
    /// A new row starts with a count of 1, equal first and last times, and Open status.
    /// </summary>
    private static ExceptionReportEntity BuildEntity(ExceptionReportPayload payload, string partitionKey, DateTimeOffset now)
    {
        return new ExceptionReportEntity
        {
            PartitionKey = partitionKey,
            RowKey = payload.Fingerprint,
            FingerprintHash = payload.Fingerprint,
            TypeMessageFingerprint = payload.TypeMessageFingerprint,
            ExceptionTypeFullName = payload.ExceptionTypeFullName,
            Message = payload.Message,
            StackTrace = payload.StackTrace,
            InnerExceptionSummary = payload.InnerExceptionSummary,
            ApplicationName = payload.ApplicationName,
            ApplicationVersion = payload.ApplicationVersion,
            Environment = payload.Environment,
            MachineName = payload.MachineName,
            UserId = payload.UserId,
            UserName = payload.UserName,
            TagsJson = SerializeTags(payload.Tags),
            LogTail = payload.LogTail,
            FirstOccurredAt = now,
            LastOccurredAt = now,
            OccurrenceCount = 1,
            Status = "Open"
        };
    }
}
