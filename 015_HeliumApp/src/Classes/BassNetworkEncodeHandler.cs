/*
 * Streams the mixer's output as MP3 through a Pipe. Start creates the pipe and attaches a BASS
 * encoder that runs lame.exe on the mixer; each encoded chunk arrives in OnEncodedData, is copied
 * into the pipe writer and flushed, and consumers read through OutputReader. The session outlives
 * the mixer: OnMixerReleasing stops the encoder but keeps the pipe, OnMixerRecreated attaches to
 * the new mixer, and Stop ends the session and completes the writer. Lifecycle calls share the
 * _gate lock; the encoder callback runs outside it.
 */
using System;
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
    public sealed class BassNetworkEncodeHandler : IBassNetworkEncodeHandler
    {
        private const int Mp3BitrateKbps = 192;

        private static IImLog Log => ServiceLocator.Instance.Log;

        // Serializes session lifecycle operations (Start / Stop / OnMixerRecreated / OnMixerReleasing).
        private readonly object _gate = new object();

        /// <summary>
        /// Measures the gap between encoder callbacks so gaps over 3 s can be logged.
        /// </summary>
        private readonly Stopwatch _sinceLastCallback = new Stopwatch();

        private Pipe _pipe;
        private int _encodeHandle;
        private long _totalEncodedBytes;
        private bool _loggedFirstByte;
        private ENCODEPROC _encodeCallback;

        private bool _isActive;

        /// <summary>
        /// At most one flush is outstanding; bytes advanced while it runs are published by the next
        /// flush.
        /// </summary>
        private Task _pendingFlush;

        public bool IsActive => _isActive;

        /// <summary>
        /// Throws when no session exists rather than returning null.
        /// </summary>
        public PipeReader OutputReader
        {
            get
            {
                var reader = _pipe?.Reader;
                if (reader == null)
                {
                    throw new InvalidOperationException("Network cast session is not active.");
                }
                return reader;
            }
        }

        public void Start(int mixerHandle)
        {
            lock (_gate)
            {
                // A second Start keeps the existing pipe and only tries to attach, which returns
                // early when an encoder is already running.
                if (!_isActive)
                {
                    _isActive = true;
                    // Once 64 KiB sit unread, FlushAsync stays pending until the reader drains
                    // below 32 KiB; the callback does not wait for it and keeps writing.
                    _pipe = new Pipe(new PipeOptions(
                        pauseWriterThreshold: 65536,
                        resumeWriterThreshold: 32768,
                        useSynchronizationContext: true));
                    _sinceLastCallback.Restart();
                    _pendingFlush = null;
                }

                AttachInternal(mixerHandle);
            }
        }

        public void Stop()
        {
            lock (_gate)
            {
                // Cleared before detaching so later OnMixerRecreated and OnMixerReleasing calls do
                // nothing.
                _isActive = false;
                DetachInternal();
            }
        }

        public void OnMixerRecreated(int mixerHandle)
        {
            lock (_gate)
            {
                if (!_isActive)
                {
                    return;
                }
                AttachInternal(mixerHandle);
            }
        }

        public void OnMixerReleasing()
        {
            lock (_gate)
            {
                if (!_isActive)
                {
                    return;
                }
                // keepSession: true — the mixer is about to be freed, but the session stays alive.
                DetachInternal(keepSession: true);
            }
        }

        private void AttachInternal(int mixerHandle)
        {
            // Skips when an encoder is already attached, there is no mixer, or no session pipe.
            if (_encodeHandle != 0 || mixerHandle == 0 || _pipe == null)
            {
                return;
            }

            // Stored in a field so the delegate passed to native BASS stays referenced while
            // encoding.
            _encodeCallback = OnEncodedData;

            var lamePath = Path.Combine(AppContext.BaseDirectory, "encoders", "lame.exe");

            // lame reads raw PCM from stdin (-r, first -) and writes 192 kbps MP3 to stdout
            // (second -); --silent suppresses its console output.
            var cmdLine = $"\"{lamePath}\" --silent -r -b {Mp3BitrateKbps} - -";

            // NOHEAD sends no WAV header, matching lame's raw input mode, and FP_16BIT hands the
            // encoder 16-bit samples.
            _encodeHandle = BassEnc.BASS_Encode_Start(mixerHandle, cmdLine,
                BASSEncode.BASS_ENCODE_NOHEAD | BASSEncode.BASS_ENCODE_FP_16BIT,
                _encodeCallback, IntPtr.Zero);
            // A failed start is only logged; the session stays active, and a later Start or
            // OnMixerRecreated tries again.
            if (_encodeHandle == 0)
            {
                var error = Bass.BASS_ErrorGetCode();
                Log.Warning($"BASS_Encode_Start failed: {error}");
                return;
            }

            Log.Info($"BASS_Encode_Start succeeded: encodeHandle={_encodeHandle}, mixerHandle={mixerHandle}, cmdLine={cmdLine}");
        }

        private void DetachInternal(bool keepSession = false)
        {
            if (_encodeHandle != 0)
            {
                BassEnc.BASS_Encode_Stop(_encodeHandle);
                _encodeHandle = 0;
            }

            // Completing the writer lets the reader see the end of data; counters reset so the
            // next session logs its first chunk again.
            if (!keepSession)
            {
                _pipe?.Writer.Complete();
                _pipe = null;
                _encodeCallback = null;
                _totalEncodedBytes = 0;
                _loggedFirstByte = false;
            }
        }

        private unsafe void OnEncodedData(int handle, int channel, IntPtr buffer, int length, IntPtr user)
        {
            var pipe = _pipe;
            if (pipe == null || length <= 0)
            {
                return;
            }

            if (!_loggedFirstByte)
            {
                _loggedFirstByte = true;
                Log.Info($"BassNetworkEncodeHandler: first encoded MP3 bytes received ({length} bytes).");
            }
            _totalEncodedBytes += length;
            // Logs about every 256 KiB: true when this chunk crossed a multiple of 262144, e.g. a
            // 500-byte chunk taking the total to 262500 leaves 356, which is below 500.
            if (_totalEncodedBytes % (1024 * 256) < length)
            {
                Log.Debug($"BassNetworkEncodeHandler: {_totalEncodedBytes} total encoded bytes so far.");
            }

            var elapsedSinceLastCallbackMs = _sinceLastCallback.ElapsedMilliseconds;
            _sinceLastCallback.Restart();
            if (elapsedSinceLastCallbackMs > 3000)
            {
                Log.Debug($"BassNetworkEncodeHandler: {elapsedSinceLastCallbackMs}ms since the previous encoded chunk " +
                          $"(expected during a local pause).");
            }

            // The encoder buffer is native memory, so the bytes are copied into the pipe before returning.
            try
            {
                // GetSpan(length) returns at least length bytes, so the whole chunk fits in one
                // copy.
                var span = pipe.Writer.GetSpan(length);
                new ReadOnlySpan<byte>((void*)buffer, length).CopyTo(span);
                pipe.Writer.Advance(length);

                if (_pendingFlush == null || _pendingFlush.IsCompleted)
                {
                    _pendingFlush = FlushAndObserveAsync(pipe);
                }
            }
            catch (Exception e)
            {
                Log.Warning($"BassNetworkEncodeHandler: OnEncodedData threw synchronously — encoding likely " +
                            $"dead from here on: {e}");
            }
        }

        /// <summary>
        /// Awaits the flush so a faulted flush is logged rather than left unobserved.
        /// </summary>
        private async Task FlushAndObserveAsync(Pipe pipe)
        {
            try
            {
                await pipe.Writer.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Warning($"BassNetworkEncodeHandler: FlushAsync faulted — encoding likely dead from here on: {e}");
            }
        }
    }
}
