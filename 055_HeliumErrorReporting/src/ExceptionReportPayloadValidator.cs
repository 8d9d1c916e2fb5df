namespace Helium.ErrorReporting;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

/// <summary>
/// Validates an inbound <see cref="ExceptionReportPayload"/> from the ingest endpoint, so the endpoint
/// handler doesn't have to reimplement the same checks itself.
/// </summary>
public static class ExceptionReportPayloadValidator
{
    /// <summary>Application identifiers the library family ships, wire-compatible with what reporter-owning
    /// binaries report. New applications add their identifier here.</summary>
    public static readonly IReadOnlySet<string> KnownApplicationNames = new HashSet<string>(StringComparer.Ordinal)
    {
        "Helium App",
        "Helium Converter",
        "Helium Splitter",
        "Helium Streamer API",
        "Helium Streamer Launcher",
        // Legacy identifiers kept recognized so reports from builds that predate the rename are
        // still accepted rather than wrongly rejected as "Unknown ApplicationName":
        "Streamer",
        "Remote",
    };

    /// <summary>
    /// Validates <paramref name="payload"/> against the wire protocol's size and content limits.
    /// </summary>
    /// <param name="payload">The deserialized request body, or <c>null</c> when deserialization failed.</param>
    /// <param name="error">A safe-to-log summary of why validation failed.</param>
    /// <returns><c>true</c> when the payload is acceptable for ingest.</returns>
    public static bool IsValid([NotNullWhen(true)] ExceptionReportPayload? payload, [NotNullWhen(false)] out string? error)
    {
        error = GetError(payload);
        // Both conditions are needed for the NotNullWhen contract: a true result must also
        // guarantee a non-null payload to the caller.
        return error is null && payload is not null;
    }

    private static string? GetError(ExceptionReportPayload? payload)
    {
        if (payload is null)
        {
            return "Body is empty.";
        }

        // Ordinal match, so any difference in case or spacing is rejected. This also bounds
        // ApplicationName's length, which the length checks below skip.
        if (!KnownApplicationNames.Contains(payload.ApplicationName))
        {
            return "Unknown ApplicationName.";
        }

        // Each fingerprint must be exactly 64 lowercase hex characters; uppercase hex digits are
        // rejected.
        if (!IsFingerprint(payload.Fingerprint) || !IsFingerprint(payload.TypeMessageFingerprint))
        {
            return "Invalid fingerprint.";
        }

        if (string.IsNullOrEmpty(payload.ExceptionTypeFullName))
        {
            return "ExceptionTypeFullName is required.";
        }

        // Null optional fields pass. The limits mirror the caps ExceptionReportPayloadBuilder
        // applies, so a payload it built passes.
        if (TooLong(payload.ExceptionTypeFullName, 512) || TooLong(payload.ApplicationVersion, 512) ||
            TooLong(payload.Environment, 512) || TooLong(payload.MachineName, 512) ||
            TooLong(payload.UserId, 512) || TooLong(payload.UserName, 512) || TooLong(payload.Message, 4000) ||
            TooLong(payload.StackTrace, 30000) || TooLong(payload.InnerExceptionSummary, 4000) ||
            TooLong(payload.LogTail, 30000))
        {
            return "A field exceeds its maximum length.";
        }

        var tags = payload.Tags;
        if (tags is not null)
        {
            // Null and empty tag maps both pass.
            if (tags.Count > 48 || tags.Any(tag => TooLong(tag.Key, 64) || TooLong(tag.Value, 500)))
            {
                return "Tags exceed their limits.";
            }
        }

        return null;
    }

    private static bool TooLong(string? value, int maxLength) => value is not null && value.Length > maxLength;
    private static bool IsFingerprint(string? value) => value is { Length: 64 } && value.All(char.IsAsciiHexDigitLower);
}
