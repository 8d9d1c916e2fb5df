namespace Helium.ErrorReporting;

using System.Collections.Generic;
using Fingerprinting;

/// <summary>
/// The value transmitted to the centralized ingest endpoint. Intentionally device-agnostic: device and
/// library identifiers are embedded as unstructured tags by callers
/// that wish to provide them, not as first-class fields.
/// </summary>
/// <remarks>
/// <para>Both <see cref="Fingerprint"/> and <see cref="TypeMessageFingerprint"/> are part of the wire
/// protocol and are produced by <see cref="ExceptionFingerprinter"/>.</para>
/// <para>`ExceptionTypeFullName` is deliberately the fully-qualified type name (e.g.
/// `System.Net.WebSockets.WebSocketException`) rather than the short name.</para>
/// </remarks>
public sealed record ExceptionReportPayload
{
    /// <summary>
    /// Stable fingerprint of the exception type, its top stack frames, and its inner exception chain.
    /// </summary>
    public required string Fingerprint { get; init; }

    /// <summary>
    /// Wider bucket keyed only by the exception type and its message (no stack frames).
    /// Used as a fallback deduplication key when the same logical bug surfaces from a different call site,
    /// which changes <see cref="Fingerprint"/> even though the underlying issue is the same.
    /// </summary>
    public required string TypeMessageFingerprint { get; init; }

    /// <summary>
    /// True when the top-level exception captured a stack trace.
    /// </summary>
    public bool HasStackTrace { get; init; }

    /// <summary>Full type name of the top-level exception, e.g. `System.Net.WebSockets.WebSocketException`.</summary>
    public required string ExceptionTypeFullName { get; init; }

    /// <summary>The exception's own <c>Message</c> only — without the concatenated inner-exception chain.
    /// See <see cref="InnerExceptionSummary"/> for the chain data.</summary>
    public required string Message { get; init; }

    /// <summary>Full concatenated stack trace (the root exception's stack plus each inner exception's
    /// stacked beneath it).</summary>
    public required string StackTrace { get; init; }

    /// <summary>`->`-joined `TypeName: Message` entries of every inner exception in the chain.
    /// `null` when the exception has no inner exception.</summary>
    public string? InnerExceptionSummary { get; init; }

    /// <summary>Identifying app name.</summary>
    public required string ApplicationName { get; init; }

    /// <summary>Application version at the time of failure.</summary>
    public required string ApplicationVersion { get; init; }

    /// <summary>Which environment the app is running against, e.g. <c>Production</c>, <c>Staging</c>.</summary>
    public required string Environment { get; init; }

    /// <summary>Name of the machine/host the process is running on, so the same fingerprint can be tracked
    /// per machine. <c>null</c> when the host doesn't expose one.</summary>
    public string? MachineName { get; init; }

    /// <summary>Identifier of the user whose action triggered the unhandled exception, when applicable.
    /// <c>null</c> when the reporter wasn't given that context or the application has no per-user login.</summary>
    public string? UserId { get; init; }

    /// <summary>Display name of the user whose action triggered the unhandled exception, when applicable,
    /// for support convenience. <c>null</c> when the reporter wasn't given that context or the application
    /// has no per-user login.</summary>
    public string? UserName { get; init; }

    /// <summary>Free-form per-key metadata for extra context such as device/library versions and the host
    /// operating system.</summary>
    public IReadOnlyDictionary<string, string>? Tags { get; init; }

    /// <summary>Optional tail of the application's own recent log lines, captured at the moment the
    /// exception was caught.</summary>
    public string? LogTail { get; init; }
}
