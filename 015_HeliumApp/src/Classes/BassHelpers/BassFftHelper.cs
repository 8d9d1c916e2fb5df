/*
 * Computes spectrogram FFT frames for a whole audio file on a thread-pool task and keeps the
 * frames, the peak value and the run state in static fields that every call shares. CalculateFft
 * reads the options for the quality setting, cancels and awaits any run still going, opens a
 * decode-only float stream and runs InternalCalcFft. That loop reads one FFT frame per pass until
 * the stream stops, or until SongEndOffset when ParentId is positive. Every CallbackFreq frames it
 * recomputes a partial peak and invokes the draw callback with false on the worker thread. At the
 * end it computes the final peak, sets FftCalculated and frees the stream, and the caller then
 * invokes the callback with true.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// FftSize is the highest bin index, so frames hold FftSize + 1 floats. FftFlag is the BASSData
/// value for BASS_ChannelGetData, Scale multiplies the song length for partial peaks, and
/// CallbackFreq is the frame interval between partial redraws, where -1 turns them off.
/// </summary>
public record SpectrogramOptions(
    int FftSize,
    int FftFlag,
    double Scale,
    int CallbackFreq
);

public static class BassFftHelper
{
    /// <summary>
    /// Reset to 22000 at the start of each run, then replaced by CalculateFftPeak results.
    /// </summary>
    private static double _fftPeakValue;

    /// <summary>
    /// Overwritten from the quality options at the start of each CalculateFft.
    /// </summary>
    private static int _fftSize = 1023;
    private static int _fftStream;

    // Holds FFT data
    private static readonly List<float[]> _fftData = new();

    private static bool _fftRunning;

    private static IBassPlayer _player => ServiceLocator.Instance.BassPlayer;

    public static int FftSize => _fftSize;
    /// <summary>
    /// False from the start of CalculateFft until a loop runs to completion.
    /// </summary>
    public static bool FftCalculated { get; private set; }
    public static List<float[]> FftData => _fftData;
    public static double FftPeakValue => _fftPeakValue;
    private static CancellationTokenSource _cancellationTokenSource;
    private static Task? _fftTask;

    public static async Task CalculateFftForCurrentFile(HeliumTrack? currentTrack, Action? clearSpectogramCallback,
        Action<bool, double>? performDrawSpectogramCallback, double songLengthDouble)
    {
        if (currentTrack == null)
            return;

        await CalculateFft(currentTrack.FullFilename, clearSpectogramCallback, currentTrack,
            performDrawSpectogramCallback, songLengthDouble);
    }

    public static async Task CalculateFft(string filename, Action? clearSpectogramCallback,
        HeliumTrack? currentTrack, Action<bool, double>? performDrawSpectogramCallback, double songLengthDouble)
    {
        clearSpectogramCallback?.Invoke();
        FftCalculated = false;

        // None is replaced with Low and written back to the setting, so the options come from Low
        // rather than the default case.
        if (HeliumGlobal.Instance.SpectogramQuality == SpectogramQuality.None)
            HeliumGlobal.Instance.SpectogramQuality = SpectogramQuality.Low;

        var options = BassFftHelperMethods.GetSpectrogramOptions();

        _fftSize = options.FftSize;

        // The old loop sees this at its next ThrowIfCancellationRequested, and it is awaited before
        // the shared state is reused. Its exception ends up in the catch of its own call, which
        // frees its stream.
        if (_fftRunning)
        {
            await _cancellationTokenSource.CancelAsync();
            if (_fftTask != null)
                try { await _fftTask; } catch (Exception) { }
        }

        // A new source for each run, because the previous one may already be cancelled.
        _cancellationTokenSource = new CancellationTokenSource();

        FftColorHelper.CreateColors();

        _fftStream = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
        // Keeps this run's handle in a local so the cancellation catch frees this stream even if a
        // later call has already replaced _fftStream.
        var stream = _fftStream;

        try
        {
            _fftTask = Task.Run(() => InternalCalcFft(options, performDrawSpectogramCallback, _cancellationTokenSource.Token), _cancellationTokenSource.Token);
            await _fftTask;

            _fftRunning = false;

            // Runs after the await, on the caller's context, with the full song length.
            performDrawSpectogramCallback?.Invoke(true, songLengthDouble);
        }
        catch (OperationCanceledException)
        {
            // A cancelled loop never reaches its own BASS_StreamFree, so the stream is freed here.
            Bass.BASS_StreamFree(stream);
        }
        catch (Exception)
        {
        }
    }

    public static void ClearFftData()
    {
        _fftData.Clear();
    }

    /// <summary>
    ///     Generates the FFT data for the given file.
    /// </summary>
    private static void InternalCalcFft(SpectrogramOptions options, Action<bool, double>? performDrawSpectogramCallback,
        CancellationToken ct)
    {
        _fftRunning = true;

        var the_scale = BassFftHelperMethods.SpectrogramScale;



        _fftData.Clear();

        var calculateFftUpTo = _player.SongEndOffset;

        // The double overload seeks in seconds. Only a positive ParentId starts reading at
        // SongStartOffset and stops at SongEndOffset; otherwise the whole file is read.
        if (_player.ParentId > 0)
            Bass.BASS_ChannelSetPosition(_fftStream, (double)_player.SongStartOffset);

        var idx = 0;

        // Low uses 511, so each frame holds 512 floats, the count that BASS_DATA_FFT1024 returns.
        var fft = new float[options.FftSize + 1];

        _fftPeakValue = 22000; // Initial minimum value

        while (Bass.BASS_ChannelIsActive(_fftStream) != BASSActive.BASS_ACTIVE_STOPPED)
        {
            ct.ThrowIfCancellationRequested();

            Bass.BASS_ChannelGetData(_fftStream, fft, options.FftFlag);

            // The buffer is reused on every pass, so each frame is stored as its own copy.
            var copy = new float[fft.Length];
            Array.Copy(fft, 0, copy, 0, fft.Length);

            _fftData.Add(copy);

            if (_player.ParentId > 0)
            {
                var t = Bass.BASS_ChannelGetPosition(_fftStream);
                if (Bass.BASS_ChannelBytes2Seconds(_fftStream, t) >= calculateFftUpTo) break;
            }

            // For Medium (1400) this fires at frames 1400, 2800 and so on, never at frame 0; for
            // Extreme (-1) it never fires.
            if (options.CallbackFreq != -1 && idx % options.CallbackFreq == 0 && idx != 0)
            {
                _fftPeakValue = BassFftHelperMethods.CalculateFftPeak(_fftData, options.FftSize, the_scale,
                    true, _player.SongLengthDouble * options.Scale);

                performDrawSpectogramCallback?.Invoke(false, _player.SongLengthDouble * options.Scale);
            }

            idx++;
        }

        // The final peak is taken over every stored frame with no partial limit.
        _fftPeakValue = BassFftHelperMethods.CalculateFftPeak(_fftData, options.FftSize, the_scale, false, 0);

        FftCalculated = true;

        Bass.BASS_StreamFree(_fftStream);
    }
}
