namespace Helium.ErrorReporting;

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Throttling;

/// <summary>
/// Sends reports to a centralized ingest endpoint and never lets an error inside reporting bubble up to
/// the caller.
/// </summary>
public sealed class HttpReportingService : IExceptionReportingService
{
    private readonly HttpClient _httpClient;
    private readonly Uri _ingestEndpoint;
    private readonly FingerprintThrottleCache _throttle;
    private readonly int _maxStackFrames;
    private readonly int _maxInnerExceptionDepth;
    private readonly ILogger _logger;

    /// <summary>Initializes a new instance.</summary>
    /// <param name="httpClient">The (reused, ideally connection-pooling) client used to send reports.</param>
    /// <param name="ingestEndpoint">Absolute URI of the centralized ingest endpoint.</param>
    /// <param name="throttle">Client-side deduplication cache.</param>
    /// <param name="maxStackFrames">Upper bound on stack frames included in the fingerprint.</param>
    /// <param name="maxInnerExceptionDepth">Upper bound on how many inner exceptions the fingerprint walks.</param>
    /// <param name="logger">Optional inner logger for surfacing a failed delivery; when <c>null</c>, failures are silently dropped.</param>
    public HttpReportingService(
        HttpClient httpClient,
        Uri ingestEndpoint,
        FingerprintThrottleCache throttle,
        int maxStackFrames = 5,
        int maxInnerExceptionDepth = 3,
        ILogger? logger = null)
    {
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        _ingestEndpoint = ingestEndpoint ?? throw new ArgumentNullException(nameof(ingestEndpoint));
        _throttle = throttle ?? throw new ArgumentNullException(nameof(throttle));
        // The bounds are passed through to the fingerprinter unchecked.
        _maxStackFrames = maxStackFrames;
        _maxInnerExceptionDepth = maxInnerExceptionDepth;
        // NullLogger lets the logging calls below run without null checks.
        _logger = logger ?? NullLogger.Instance;
    }

    /// <inheritdoc />
    /// <remarks>
    /// Best-effort: any transport failure, timeout, etc. is swallowed (and optionally logged to the inner
    /// logger). Throttling suppresses an identical fingerprint within the cool-down window.
    /// </remarks>
    public async Task ReportExceptionAsync(
        Exception exception,
        ExceptionReportContext context,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(exception);
        ArgumentNullException.ThrowIfNull(context);

        // The payload is built first because the throttle keys on its Fingerprint.
        // TypeMessageFingerprint plays no part, so the same issue raised from another call site is
        // not suppressed.
        var payload = ExceptionReportPayloadBuilder.Build(exception, context, _maxStackFrames, _maxInnerExceptionDepth);
        if (!_throttle.ShouldReport(payload.Fingerprint))
        {
            _logger.LogDebug("Exception report for fingerprint {Fingerprint} suppressed by throttle cool-down.", payload.Fingerprint);
            return;
        }

        try
        {
            // Serializes through the generated JsonSerializerContext metadata rather than runtime
            // reflection.
            using var content = new ByteArrayContent(JsonSerializer.SerializeToUtf8Bytes(
                payload,
                ExceptionReportJsonContext.Default.ExceptionReportPayload));
            // The charset states the encoding of the UTF-8 bytes just serialized.
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };

            // Cancelling this token ends the request with OperationCanceledException, which is
            // caught below rather than rethrown.
            using var response = await _httpClient.PostAsync(_ingestEndpoint, content, cancellationToken).ConfigureAwait(false);
            // A rejection is only logged: no retry and no exception.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning(
                    "Exception report for fingerprint {Fingerprint} was rejected by the ingest endpoint with {StatusCode}.",
                    payload.Fingerprint,
                    (int)response.StatusCode);
            }
        }
        catch (HttpRequestException exceptionToHandle)
        {
            // Reporting is best-effort; whatever error-handling was already in place for the failed command
            // must not be masked or replaced by a failure to report it.
            _logger.LogWarning(exceptionToHandle, "Failed to send exception report for fingerprint {Fingerprint}.", payload.Fingerprint);
        }
        catch (OperationCanceledException exceptionToHandle)
        {
            // A request timeout or cancellation surfaces as OperationCanceledException rather than an
            // HttpRequestException; treat it the same, best-effort way instead of letting it propagate.
            _logger.LogWarning(exceptionToHandle, "Sending exception report for fingerprint {Fingerprint} timed out or was cancelled.", payload.Fingerprint);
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

        // The message is wrapped as an exception so it shares the build, throttle and send path;
        // its fingerprint then derives from that wrapper.
        return ReportExceptionAsync(new ExceptionReportMessage(message, severity), context, cancellationToken);
    }
}
