/*
 * Runs a small HTTP server for casting. An accept loop hands each request to its own handler,
 * which serves one of three kinds of response: the live audio route, a registered static route, or
 * a 404. Audio comes from whichever PipeReader was most recently passed to SetAudioFeed. Each
 * audio response first takes a SingleStreamGate lease, which cancels the previous stream, so only
 * one response pumps audio at a time. When the client asks for it, ICY metadata from
 * SetNowPlayingMetadata is mixed into the stream. Start must succeed before any request is served,
 * and Stop ends both the accept loop and any in-flight stream through the shared cancellation
 * token.
 */
using System.Buffers;
using System.Diagnostics;
using System.IO.Pipelines;
using System.Net;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Upnp;

namespace Helium.Upnp.Server;

/// <summary>
/// An embedded HTTP server that Helium runs itself while casting. It listens on the configured
/// port, serves the single currently-cast track live off <see cref="SetAudioFeed"/> on the audio
/// route, and answers everything else from the static routes the caller registers.
///
/// <para>
/// It is strictly single-stream: a new audio request preempts the incumbent's in-flight audio
/// response.
/// </para>
/// </summary>
public sealed class LocalMediaServer : ILocalMediaServer, IDisposable
{
    /// <summary>
    /// Start joins this prefix with its suffix, so the default ".mp3" gives the audio route
    /// "/stream.mp3".
    /// </summary>
    private const string AudioRoutePrefix = "/stream";
    private readonly IImLog _log;
    private readonly IUpnpServiceSettings _settings;

    private HttpListener? _listener;
    private CancellationTokenSource? _cts;
    private PipeReader? _audioFeed;
    /// <summary>
    /// These flags are volatile because request handlers on pool threads write them while callers
    /// read them without a lock.
    /// </summary>
    private volatile bool _hasServedAudioRequest;
    private volatile bool _lastClientRequestedIcy;
    /// <summary>
    /// This is set only after the listener starts, and ActivePort also reports null whenever the
    /// listener is not running.
    /// </summary>
    private int? _activePort;
    private string _audioRoute = AudioRoutePrefix + ".mp3";

    /// <summary>
    /// Keys are stored after NormalizePath. Each provider is invoked on every request, so content
    /// is produced fresh each time.
    /// </summary>
    private readonly Dictionary<string, (Func<byte[]> Provider, string ContentType)> _staticRoutes = new();
    /// <summary>
    /// This lock guards swapping the feed against the snapshot that ServeAudioAsync takes.
    /// </summary>
    private readonly object _feedLock = new();
    private readonly SingleStreamGate _streamGate = new();
    private readonly IcyMetadataWriter _icyWriter = new();

    public LocalMediaServer(IImLog log, IUpnpServiceSettings settings)
    {
        _log = log;
        _settings = settings;
    }

    /// <inheritdoc/>
    public bool IsRunning => _listener is { IsListening: true };

    /// <inheritdoc/>
    public int? ActivePort => IsRunning ? _activePort : null;

    /// <inheritdoc/>
    public bool HasServedAudioRequest => _hasServedAudioRequest;

    /// <inheritdoc/>
    public bool LastClientRequestedIcyMetadata => _lastClientRequestedIcy;

    /// <inheritdoc/>
    public event EventHandler? StreamDisconnectedUnexpectedly;

    /// <inheritdoc/>
    public Uri Start(string urlPathSuffix = ".mp3")
    {
        if (IsRunning)
            throw new InvalidOperationException("LocalMediaServer is already running.");

        // Resetting here makes HasServedAudioRequest describe only the current session.
        _hasServedAudioRequest = false;

        var port = _settings.UpnpCastPort;
        _audioRoute = AudioRoutePrefix + urlPathSuffix;
        // The LAN address is used only to build the returned URI, because the listener itself
        // binds the wildcard prefix.
        var hostIp = NetworkHelpers.GetLanIPv4Address();

        _listener = new HttpListener();

        // Wildcard prefix on the configured port; the returned URI uses the host's LAN address.
        _listener.Prefixes.Add($"http://+:{port}/");

        try
        {
            _listener.Start();
        }
        catch (HttpListenerException ex)
        {
            // Clearing the listener keeps IsRunning false, so a later Start call can try again.
            _listener = null;
            // Bind failures that the setup checker classifies as NotConfigured become
            // CastToNotConfiguredException. Every other bind failure becomes an
            // InvalidOperationException with a port-in-use hint.
            if (CastToSetupChecker.ClassifyBindFailure(ex) == CastToSetupState.NotConfigured)
            {
                var setupMessage = "Cast-to hasn't been set up on this machine yet (or was set up for a different "
                                   + $"port). Open Options → Cast to and click \"Set up Cast-to\" for port {port} "
                                   + "(requires one Administrator prompt).";
                _log.Warning(setupMessage + $" ({ex.Message})");
                throw new CastToNotConfiguredException(setupMessage, ex);
            }

            var portMessage = $"Could not start the Cast-to media server on port {port} ({ex.Message}) — it may "
                              + "already be in use by another application. Try a different port in Options → Cast to.";
            _log.Error(portMessage, ex);
            throw new InvalidOperationException(portMessage, ex);
        }

        _activePort = port;
        _cts = new CancellationTokenSource();

        // The continuation runs only when the loop faults, because cancelled and completed runs
        // are excluded. It logs the fault instead of leaving it unobserved.
        _ = Task.Run(async () => await AcceptLoopAsync(_cts.Token))
            .ContinueWith(t => _log.Error("LocalMediaServer accept loop crashed", t.Exception ?? new Exception("unknown fault")),
                TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

        // For example, port 8080 with the default suffix returns the host's LAN address with port
        // 8080 and the path /stream.mp3.
        return new Uri($"http://{hostIp}:{port}{_audioRoute}");
    }

    /// <inheritdoc/>
    public void Stop()
    {
        // Cancelling first reaches every active stream through its linked lease token. Stopping
        // the listener then makes the pending GetContextAsync throw, which ends the accept loop.
        _cts?.Cancel();
        _cts = null;
        _listener?.Stop();
        _listener?.Close();
        _listener = null;
        _activePort = null;
    }

    /// <inheritdoc/>
    public void SetAudioFeed(PipeReader reader)
    {
        // A new feed affects only requests that start afterwards, because a running stream keeps
        // the reader it captured.
        lock (_feedLock) _audioFeed = reader;
    }

    /// <inheritdoc/>
    public void SetStaticRoute(string relativePath, Func<byte[]> contentProvider, string contentType)
    {
        // The last registration for a path wins. For example, "art/1.jpg" and "/art/1.jpg/" share
        // the key "/art/1.jpg".
        _staticRoutes[NormalizePath(relativePath)] = (contentProvider, contentType);
    }

    /// <inheritdoc/>
    public void SetNowPlayingMetadata(string? title, string? artist, string? albumArtUrl)
    {
        _icyWriter.SetNowPlaying(title, artist, albumArtUrl);
    }

    private async Task AcceptLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested && _listener is { IsListening: true })
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (HttpListenerException)
            {
                // Listener stopped while waiting for the next request.
                return;
            }
            catch (ObjectDisposedException)
            {
                // This is reached once Close has disposed the listener while the loop was still
                // waiting.
                return;
            }

            // Fire-and-forget per request so one slow client doesn't stall the accept loop.
            _ = HandleRequestAsync(context, ct);
        }
    }

    /// <summary>
    /// Every exception is caught here, because the task is never awaited and a fault would
    /// otherwise go unobserved.
    /// </summary>
    private async Task HandleRequestAsync(HttpListenerContext context, CancellationToken ct)
    {
        var path = NormalizePath(context.Request.Url?.AbsolutePath ?? string.Empty);
        _log.Info($"LocalMediaServer: {context.Request.HttpMethod} {context.Request.Url} from {context.Request.RemoteEndPoint}");
        try
        {
            // The route is normalized on each request because each Start can change _audioRoute.
            if (path == NormalizePath(_audioRoute))
            {
                if (context.Request.HttpMethod == "HEAD")
                {
                    // Renderers may issue a HEAD probe before the real GET; answer with headers only.
                    ServeAudioHead(context);
                }
                else
                {
                    await ServeAudioAsync(context, ct).ConfigureAwait(false);
                }
                return;
            }

            if (_staticRoutes.TryGetValue(path, out var route))
            {
                ServeStatic(context, route.Provider(), route.ContentType);
                return;
            }

            _log.Warning($"LocalMediaServer: 404 for {path} (expected audio route {_audioRoute})");
            context.Response.StatusCode = 404;
            context.Response.Close();
        }
        catch (OperationCanceledException)
        {
            // Cast stopped or the stream was preempted; safe to swallow.
            try { context.Response.Close(); } catch { }
        }
        catch (Exception ex)
        {
            _log.Warning($"LocalMediaServer: request handling failed: {ex.GetType().Name}: {ex.Message}");
            try { context.Response.Close(); } catch { }
        }
    }

    /// <summary>
    /// A HEAD probe gets the same content type and DLNA headers as the GET, but with a zero-length
    /// body.
    /// </summary>
    private static void ServeAudioHead(HttpListenerContext context)
    {
        var response = context.Response;
        response.ContentType = "audio/mpeg";
        response.Headers.Add("Accept-Ranges", "none");
        AddDlnaHeaders(response);
        response.ContentLength64 = 0;
        response.Close();
    }

    private async Task ServeAudioAsync(HttpListenerContext context, CancellationToken ct)
    {
        var response = context.Response;
        response.ContentType = "audio/mpeg";
        // The stream is live and has no known length, so it is sent chunked, and Accept-Ranges
        // "none" tells the client that seeking is not supported.
        response.SendChunked = true;
        response.Headers.Add("Accept-Ranges", "none");
        AddDlnaHeaders(response);

        var wantsIcy = context.Request.Headers["Icy-MetaData"] == "1";
        _lastClientRequestedIcy = wantsIcy;
        if (wantsIcy)
        {
            response.Headers.Add("icy-name", "Helium");
            // icy-metaint announces how many audio bytes come between metadata blocks, so it has
            // to match the spacing that _icyWriter produces.
            response.Headers.Add("icy-metaint", "8192");
        }

        PipeReader? reader;
        // The feed is snapshotted under the lock, and this request then uses that reader even if
        // SetAudioFeed later swaps it.
        lock (_feedLock) reader = _audioFeed;
        if (reader is null)
        {
            _log.Warning("LocalMediaServer: renderer requested the audio route but no audio feed is set yet.");
            response.StatusCode = 503;
            response.Close();
            return;
        }

        // This is set before the gate is taken, so a request counts as served even if it is
        // preempted later.
        _hasServedAudioRequest = true;

        var gateWait = Stopwatch.StartNew();
        // Acquiring cancels the previous holder's token and then waits until that handler disposes
        // its lease. The 250 ms check below only logs.
        using var lease = await _streamGate.AcquireAsync(ct).ConfigureAwait(false);
        gateWait.Stop();
        if (gateWait.ElapsedMilliseconds > 250)
        {
            _log.Warning($"LocalMediaServer: waited {gateWait.ElapsedMilliseconds}ms for the stream gate " +
                         $"before serving {context.Request.RemoteEndPoint} — previous reader was slow to release.");
        }

        // The next audio request cancels this token, and so does Stop or gate disposal through the
        // linked outer token.
        var streamCt = lease.Token;
        if (wantsIcy)
        {
            // BeginStream is called once per ICY stream, before any audio is written.
            _icyWriter.BeginStream();
        }
        _log.Info($"LocalMediaServer: streaming audio to {context.Request.RemoteEndPoint} (icy={wantsIcy}).");
        long bytesSent = 0;
        var sinceLastRead = Stopwatch.StartNew();
        try
        {
            while (!streamCt.IsCancellationRequested)
            {
                var result = await reader.ReadAsync(streamCt).ConfigureAwait(false);
                // Long waits between reads are only logged at debug level, because a local pause
                // stalls the writer.
                if (sinceLastRead.ElapsedMilliseconds > 3000)
                {
                    _log.Debug($"LocalMediaServer: reader.ReadAsync for {context.Request.RemoteEndPoint} " +
                               $"took {sinceLastRead.ElapsedMilliseconds}ms (expected during a local pause).");
                }
                sinceLastRead.Restart();
                var buffer = result.Buffer;
                try
                {
                    if (wantsIcy)
                    {
                        await _icyWriter.WriteAudioAsync(response.OutputStream, buffer, streamCt).ConfigureAwait(false);
                        bytesSent += buffer.Length;
                    }
                    else
                    {
                        foreach (var segment in buffer)
                        {
                            await response.OutputStream.WriteAsync(segment, streamCt).ConfigureAwait(false);
                            bytesSent += segment.Length;
                        }
                    }
                }
                finally
                {
                    // Advancing in finally marks the whole buffer as consumed even when the write
                    // fails, which PipeReader requires before the next ReadAsync.
                    reader.AdvanceTo(buffer.End);
                }

                // Completion is checked after writing, so the final buffer still reaches the
                // client before the loop exits.
                if (result.IsCompleted)
                {
                    _log.Warning($"LocalMediaServer: reader for {context.Request.RemoteEndPoint} reported " +
                                 "IsCompleted (the pipe writer was completed) — the encode session ended from underneath this stream.");
                    break;
                }
            }
        }
        catch (OperationCanceledException)
        {
            _log.Debug($"LocalMediaServer: streaming to {context.Request.RemoteEndPoint} cancelled after {bytesSent} bytes (expected on preemption or cast stop).");
            // The exception is rethrown to HandleRequestAsync, which swallows the cancellation and
            // closes the response.
            throw;
        }
        catch (Exception ex)
        {
            _log.Warning($"LocalMediaServer: streaming to {context.Request.RemoteEndPoint} stopped after {bytesSent} bytes: {ex.GetType().Name}: {ex.Message}");
            // Only failures that are not cancellations, such as the renderer dropping the
            // connection, raise this event. Preemption and Stop do not.
            StreamDisconnectedUnexpectedly?.Invoke(this, EventArgs.Empty);
            throw;
        }
        finally
        {
            _log.Info($"LocalMediaServer: finished streaming {bytesSent} bytes to {context.Request.RemoteEndPoint}.");
            // Closing the output stream ends the chunked response.
            try { response.OutputStream.Close(); } catch { }
        }
    }

    private static void AddDlnaHeaders(HttpListenerResponse response)
    {
        // Minimal MP3 DLNA claim: transferMode + contentFeatures only.
        response.Headers.Add("transferMode.dlna.org", "Streaming");
        response.Headers.Add("contentFeatures.dlna.org", "DLNA.ORG_PN=MP3;DLNA.ORG_OP=00;DLNA.ORG_CI=0;DLNA.ORG_FLAGS=01700000000000000000000000000000");
    }

    private static void ServeStatic(HttpListenerContext context, byte[] content, string contentType)
    {
        var response = context.Response;
        response.ContentType = contentType;
        response.ContentLength64 = content.Length;
        response.OutputStream.Write(content, 0, content.Length);
        response.Close();
    }

    /// <summary>
    /// For example, "stream.mp3/" becomes "/stream.mp3", and an empty path becomes "/".
    /// </summary>
    private static string NormalizePath(string path) => "/" + path.Trim('/');

    public void Dispose()
    {
        // Stop runs first so that active streams are already cancelled when the gate is disposed.
        Stop();
        _streamGate.Dispose();
    }
}

/// <summary>
/// Holds the single-stream guarantee: at most one reader pumps audio out to its HTTP
/// response at a time, so a reconnect or any other overlapping request can't turn into two
/// readers on one cast.
///
/// A newcomer cancels the current holder (which, in <see cref="LocalMediaServer"/>, ends the
/// incumbent's response) and then waits for it to actually leave <c>ServeAudioAsync</c> and
/// release the slot.
///
/// A fresh <see cref="CancellationTokenSource"/> linked to the caller's token is created per
/// holder, so the next holder can cancel it without touching the caller's token.
/// </summary>
internal sealed class SingleStreamGate : IDisposable
{
    /// <summary>
    /// The single semaphore slot is the right to stream audio.
    /// </summary>
    private readonly SemaphoreSlim _slot = new(1, 1);
    private readonly object _ctsLock = new();
    /// <summary>
    /// This holds the current holder's token source, which a newcomer cancels to preempt it.
    /// </summary>
    private CancellationTokenSource? _incumbent;
    /// <summary>
    /// This counts callers that have announced themselves but have not yet taken the slot.
    /// </summary>
    private int _waiting;
    private bool _disposed;

    /// <summary>
    /// Preempts any current holder, waits for it to fully release, and returns a lease whose
    /// token is cancelled by the next AcquireAsync call.
    /// </summary>
    internal async Task<Lease> AcquireAsync(CancellationToken outer)
    {
        CancellationTokenSource? previous;
        // Reading the incumbent and registering as a waiter under one lock guarantees that a
        // holder taking the slot afterwards sees this waiter.
        lock (_ctsLock)
        {
            previous = _incumbent;
            _waiting++;
        }
        previous?.Cancel();

        try
        {
            // This waits until the holder disposes its lease. Cancelling the outer token abandons
            // the wait.
            await _slot.WaitAsync(outer).ConfigureAwait(false);
        }
        catch
        {
            // The waiter count is undone on cancellation, so later holders don't see a waiter that
            // no longer exists.
            lock (_ctsLock) _waiting--;
            throw;
        }

        // Linking to the outer token lets Stop cancel this holder as well.
        var mine = CancellationTokenSource.CreateLinkedTokenSource(outer);
        bool othersWaiting;
        lock (_ctsLock)
        {
            _waiting--;
            _incumbent = mine;
            othersWaiting = _waiting > 0;
        }
        // Another request is already queued and may have cancelled only the older holder, so
        // this lease yields at once rather than leave it waiting indefinitely.
        if (othersWaiting) mine.Cancel();
        return new Lease(this, mine);
    }

    private void Release(CancellationTokenSource mine)
    {
        bool disposed;
        lock (_ctsLock)
        {
            // The field is cleared only if it still points at this holder's source.
            if (ReferenceEquals(_incumbent, mine)) _incumbent = null;
            disposed = _disposed;
        }
        mine.Dispose();
        // Once the gate is disposed, the semaphore is disposed too, so releasing it is skipped.
        if (!disposed) _slot.Release();
    }

    internal sealed class Lease : IDisposable
    {
        private readonly SingleStreamGate _gate;
        private readonly CancellationTokenSource _cts;
        private bool _released;

        internal Lease(SingleStreamGate gate, CancellationTokenSource cts)
        {
            _gate = gate;
            _cts = cts;
        }

        internal CancellationToken Token => _cts.Token;

        public void Dispose()
        {
            // The guard makes Dispose idempotent, because a second Release on a one-slot
            // SemaphoreSlim would throw SemaphoreFullException.
            if (_released) return;
            _released = true;
            _gate.Release(_cts);
        }
    }

    public void Dispose()
    {
        lock (_ctsLock)
        {
            if (_disposed) return;
            _disposed = true;
            // The incumbent is cancelled under the lock so it starts unwinding, and its later
            // Release sees _disposed and skips the semaphore.
            _incumbent?.Cancel();
        }
        _slot.Dispose();
    }
}
