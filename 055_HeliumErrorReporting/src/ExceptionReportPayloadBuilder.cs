namespace Helium.ErrorReporting;

using System;
using System.Collections.Generic;
using System.Text;
using Fingerprinting;

/// <summary>
/// Builds an <see cref="ExceptionReportPayload"/> from a real exception captured in a catch block — distinct
/// from <see cref="ExceptionReportPayloadValidator"/>, which does the inbound check.
/// </summary>
public static class ExceptionReportPayloadBuilder
{
    /// <summary>Builds a payload from a captured exception and its reporting context.</summary>
    /// <param name="exception">The unhandled exception that was caught.</param>
    /// <param name="context">Application identification and optional extra metadata.</param>
    /// <param name="maxStackFrames">Upper bound on stack frames included in the fingerprint.</param>
    /// <param name="maxInnerExceptionDepth">Upper bound on how many inner exceptions the fingerprint
    /// includes.</param>
    public static ExceptionReportPayload Build(
        Exception exception,
        ExceptionReportContext context,
        int maxStackFrames,
        int maxInnerExceptionDepth)
    {
        ArgumentNullException.ThrowIfNull(exception);
        ArgumentNullException.ThrowIfNull(context);

        // Each cap here matches the limit ExceptionReportPayloadValidator checks (512, 4000,
        // 30000, and 48 tags of 64/500 characters), so a built payload passes its length checks.
        // LogTail alone keeps its last 30000 characters, the most recent lines.
        return new ExceptionReportPayload
        {
            Fingerprint = ExceptionFingerprinter.Compute(exception, maxStackFrames, maxInnerExceptionDepth),
            TypeMessageFingerprint = ExceptionFingerprinter.ComputeTypeAndMessageOnly(
                exception, maxInnerExceptionDepth),
            HasStackTrace = !string.IsNullOrEmpty(ExceptionFingerprinter.NormalizeStackTrace(exception.StackTrace, maxStackFrames)),
            ExceptionTypeFullName = KeepStart(exception.GetType().FullName ?? exception.GetType().Name, 512),
            Message = KeepStart(exception.Message, 4000),
            StackTrace = KeepStart(BuildFullStackTrace(exception), 30000),
            InnerExceptionSummary = KeepStartOrNull(BuildInnerExceptionSummary(exception), 4000),
            ApplicationName = KeepStart(context.ApplicationName, 512),
            ApplicationVersion = KeepStart(context.ApplicationVersion, 512),
            Environment = KeepStart(context.Environment, 512),
            MachineName = KeepStartOrNull(context.MachineName, 512),
            UserId = KeepStartOrNull(context.UserId, 512),
            UserName = KeepStartOrNull(context.UserName, 512),
            Tags = TruncateTags(context.Tags),
            LogTail = context.LogTail is { Length: > 30000 } tail ? tail[^30000..] : context.LogTail,
        };
    }

    // Trims an overlong string to its leading `maxLength` characters so the payload stays within the
    // limits checked by the ingest endpoint's validation. Keeping the start — rather than the
    // tail — preserves the most recognizable prefix of the value.
    private static string KeepStart(string? value, int maxLength) =>
        value is null ? string.Empty : (value.Length <= maxLength ? value : value[..maxLength]);

    /// <summary>
    /// Optional fields stay null, whereas KeepStart turns null into an empty string for the
    /// required ones.
    /// </summary>
    private static string? KeepStartOrNull(string? value, int maxLength) =>
        value is null ? null : KeepStart(value, maxLength);

    private static Dictionary<string, string>? TruncateTags(IReadOnlyDictionary<string, string>? tags)
    {
        // A null map and an empty map both become null, so an empty dictionary is never sent.
        if (tags is null || tags.Count <= 0)
        {
            return null;
        }

        var result = new Dictionary<string, string>();
        foreach (var (key, value) in tags)
        {
            // Stops at 48 entries; which ones survive follows the source dictionary's enumeration
            // order.
            if (result.Count == 48)
            {
                break;
            }

            // The indexer is used rather than Add, so two keys sharing their first 64 characters
            // collapse into one entry, the later value winning, instead of throwing.
            result[KeepStart(key, 64)] =
                KeepStart(value, 500);
        }

        return result;
    }

    private static string BuildFullStackTrace(Exception exception)
    {
        var builder = new StringBuilder();
        // Walks the whole chain regardless of the fingerprint's depth bound; the 30000-character
        // cap trims the result.
        for (Exception? current = exception; current is not null; current = current.InnerException)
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
        var summary = new List<string>();
        // Starts below the top-level exception and uses short type names; two inner exceptions
        // give "A: x -> B: y".
        for (var current = exception.InnerException; current is not null; current = current.InnerException)
        {
            summary.Add(current.GetType().Name + ": " + current.Message);
        }

        return summary.Count > 0 ? string.Join(" -> ", summary) : null;
    }
}
