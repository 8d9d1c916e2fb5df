using System;
using System.Buffers;
using System.Diagnostics;
using System.IO;
using System.IO.Pipelines;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Enc;

namespace Helium.App.Classes
{
    /// <summary>
    /// Owns the MP3 encode of the shared playback mixer and exposes the encoded
    /// bytes as a <see cref="Pipe"/> for the network-cast transport to consume.
    /// <c>BASS_Encode_Start</c> pipes the raw PCM of the mixer through LAME's stdin
    /// out its stdout; <see cref="OnEncodedData"/> copies each encoded chunk
    /// onto the pipe's <see cref="PipeWriter"/> for readers of <see cref="OutputReader"/>.
    /// </summary>
    public sealed class BassNetworkEncodeHandler : IBassNetworkEncodeHandler
    {
        /// <summary>Fixed MP3 output bitrate for the single-bitrate cast profile.</summary>
        private const int Mp3BitrateKbps = 192;

        private static IImLog Log => ServiceLocator.Instance.Log;

        // Guards the mutable handle/callback/session fields.
        private readonly object _gate = new object();

        // Measures the time between two encoded chunks.
        private readonly Stopwatch _sinceLastCallback = new Stopwatch();

        /// <summary>
        /// Handoff from the encoder's callback thread to the cast transport's read loop.
        /// </summary>
        private Pipe _pipe;

        private int _encodeHandle;
        private long _totalEncodedBytes;
        private bool _loggedFirstByte;
        /// <summary>
        /// Kept in a field so the native encoder's callback delegate stays alive while encoding.
        /// </summary>
        private ENCODEPROC _encodeCallback;

        // True between Start() and Stop(); false outside a cast session.
        private bool _isActive;

        // At most one flush is pending; a new one is started only after the previous one completed.
        private Task _pendingFlush;

        /// <summary>
        /// The encoded MP3 bytes. Read only between <see cref="Start"/> and <see cref="Stop"/>.
        /// </summary>
        public PipeReader OutputReader => _pipe?.Reader
            ?? throw new InvalidOperationException("Network cast session is not active.");

        public bool IsActive => _isActive;

        /// <summary>
        /// Begins a cast session against the live mixer.
        /// </summary>
        public void Start(int mixerHandle)
        {
            lock (_gate)
            {
                if (!_isActive)
                {
                    _isActive = true;
                    // Writing pauses at 64 KiB of unread data and resumes once the reader drains
                    // it to 32 KiB.
                    _pipe = new Pipe(new PipeOptions(pauseWriterThreshold: 65536, resumeWriterThreshold: 32768));

                    _sinceLastCallback.Restart();
                    _pendingFlush = null;
                }

                // Runs even when a session is already active; AttachInternal returns early if an
                // encoder is already attached.
                AttachInternal(mixerHandle);
            }
        }

        /// <summary>
        /// Ends the cast session, detaches any live encoder, completes the pipe
        /// writer, and clears the reader handle.
        /// </summary>
        public void Stop()
        {
            lock (_gate)
            {
                _isActive = false;
                DetachInternal();
            }
        }

        /// <summary>
        /// Re-attaches the encoder to the new mixer after it was recreated while still casting.
        /// The encoded-byte pipe is left intact.
        /// No-op before <see cref="Start"/> or after <see cref="Stop"/>.
        /// </summary>
        public void OnMixerRecreated(int mixerHandle)
        {
            lock (_gate)
            {
                if (!_isActive)
                { return; }

                AttachInternal(mixerHandle);
            }
        }

        /// <summary>
        /// Detaches the encoder just before the old mixer is released, keeping the session.
        /// No-op before <see cref="Start"/> or after <see cref="Stop"/>.
        /// </summary>
        public void OnMixerReleasing()
        {
            lock (_gate)
            {
                if (!_isActive)
                { return; }

                // Only the encoder handle is released; the pipe stays open, so readers see one
                // continuous stream across the mixer swap.
                DetachInternal(true);
            }
        }

        private void AttachInternal(int mixerHandle)
        {
            // Makes repeated calls harmless: there is never a second encoder, none without a
            // mixer, and none without an open pipe.
            if (_encodeHandle != 0 || mixerHandle == 0 || _pipe == null)
            {
                return;
            }

            _encodeCallback = OnEncodedData;

            var encoderPath = System.IO.Path.Combine(AppContext.BaseDirectory, "encoders", "lame.exe");
            // -r reads raw PCM, and "- -" makes LAME read from stdin and write the MP3 to stdout.
            var encoderCmdLine = $"\"{encoderPath}\" --silent -r -b {Mp3BitrateKbps} - -";

            // Start the LAME encoder on headerless 16-bit PCM.
            _encodeHandle = BassEnc.BASS_Encode_Start(
                mixerHandle, encoderCmdLine, BASSEncode.BASS_ENCODE_NOHEAD | BASSEncode.BASS_ENCODE_FP_16BIT, _encodeCallback, IntPtr.Zero);

            if (_encodeHandle == 0)
            {
                var error = Bass.BASS_ErrorGetCode();
                Log.Warning($"BASS_Encode_Start failed: {error}");
                return;
            }

            Log.Info($"BASS_Encode_Start succeeded: encodeHandle={_encodeHandle}, "
                   + $"mixerHandle={mixerHandle}, cmdLine={encoderCmdLine}");
        }

        /// <summary>
        /// Releases the encoder handle and — unless this is a mixer recreation
        /// that keeps the session — the pipe and callback, so a later cast
        /// session begins from a clean slate.
        /// </summary>
        private void DetachInternal(bool keepSession = false)
        {
            if (_encodeHandle != 0)
            {
                // Cleared first, so the encoder callback no longer waits on a flush while the
                // encoder stops; the cancel releases one that is already waiting.
                var encodeHandle = _encodeHandle;
                _encodeHandle = 0;
                _pipe?.Writer.CancelPendingFlush();
                _ = BassEnc.BASS_Encode_Stop(encodeHandle);
            }

            if (!keepSession)
            {
                // Completing the writer signals end of stream to anyone reading OutputReader.
                _pipe?.Writer.Complete(null);
                _pipe = null;
                _encodeCallback = null;
                _totalEncodedBytes = 0;
                _loggedFirstByte = false;
            }
        }

        private unsafe void OnEncodedData(int handle, int channel, IntPtr buffer, int length, IntPtr user)
        {
            // Read once into a local, so a Stop that clears the field mid-callback cannot cause a
            // null dereference.
            var localPipe = _pipe;

            if (localPipe == null || length <= 0)
            {
                return;
            }

            if (!_loggedFirstByte)
            {
                _loggedFirstByte = true;
                Log.Info($"BassNetworkEncodeHandler: first encoded MP3 bytes received ({length} bytes).");
            }

            _totalEncodedBytes += length;

            // True only for the chunk that crosses a 256 KiB boundary: with a 262,000-byte total
            // and a 500-byte chunk, 262,500 % 262,144 = 356 < 500.
            if ((_totalEncodedBytes % 262144) < length)
            {
                Log.Debug($"BassNetworkEncodeHandler: {_totalEncodedBytes} total encoded bytes so far.");
            }

            var elapsedSinceLastEncodedDataEvent = _sinceLastCallback.ElapsedMilliseconds;

            _sinceLastCallback.Restart();

            if (elapsedSinceLastEncodedDataEvent > 3000)
            {
                Log.Debug($"BassNetworkEncodeHandler: {elapsedSinceLastEncodedDataEvent}ms since the previous encoded chunk " +
                          "(expected during a local pause).");
            }

            try
            {
                if (_encodeHandle != 0 && _pendingFlush != null && !_pendingFlush.IsCompleted)
                {
                    // Holds the encoder thread until the reader has drained the pipe below the
                    // resume threshold, so buffered data stays bounded.
                    _pendingFlush.Wait();
                }

                var span = localPipe.Writer.GetSpan(length);

                // The native buffer is only valid during the callback, so its bytes are copied
                // into the pipe before returning.
                new ReadOnlySpan<byte>((void*)buffer.ToPointer(), length).CopyTo(span);
                localPipe.Writer.Advance(length);

                if (_pendingFlush == null || _pendingFlush.IsCompleted)
                {
                    // When a flush is still pending, the advanced bytes are carried by the next
                    // flush instead.
                    _pendingFlush = FlushAndObserveAsync(localPipe);
                }
            }
            catch (Exception exception)
            {
                Log.Warning($"BassNetworkEncodeHandler: OnEncodedData threw synchronously — encoding likely dead from " +
                            $"here on: {exception}");
            }
        }

        /// <summary>
        /// Flushes the pipe writer and logs a faulted flush instead of leaving it unobserved.
        /// </summary>
        private async Task FlushAndObserveAsync(Pipe localPipe)
        {
            try
            {
                await localPipe.Writer.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Log.Warning($"BassNetworkEncodeHandler: FlushAsync faulted — encoding likely dead from here on: {exception}");
            }
        }
    }
}
