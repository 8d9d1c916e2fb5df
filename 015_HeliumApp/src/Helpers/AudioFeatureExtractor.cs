#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Audio.Analysis;
using Keyfinder;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

#endregion

namespace Helium.App.Helpers;

/// <summary>
/// Extracts audio-analysis features from a track by decoding it through BASS: the tempo comes
/// from a BASS_FX decode of the whole file, and the spectral descriptors come from short
/// float-decoded windows that start at fixed fractions of the track. Optionally the musical key
/// is detected with KeyFinder in the same decode that drives the windows.
/// </summary>
internal static class AudioFeatureExtractor
{
  #region Fields & Constants

  private const double AnalysisWindowSeconds = 8.0;
  private const int FftSize = 4096;
  private const int FftBins = FftSize / 2;
  private const BASSData FftFlag = BASSData.BASS_DATA_FFT4096;
  private const int PcmBufferSize = 16_384;
  private const float Epsilon = 1e-6f;

  // Low-frequency bands: sub-bass (20–60 Hz), bass (60–250 Hz) and kick (40–120 Hz).
  private const float SubBandMinHz = 20f;
  private const float SubBandMaxHz = 60f;
  private const float BassBandMinHz = 60f;
  private const float BassBandMaxHz = 250f;
  private const float KickBandMinHz = 40f;
  private const float KickBandMaxHz = 120f;

  // Upper bound of the analysed spectrum; the energy below it is the denominator of the
  // low-frequency ratios.
  private const float TotalBandMaxHz = 16_000f;

  private static readonly double[] AnalysisStartFractions = [0.15, 0.3, 0.425, 0.55, 0.675, 0.8, 0.9];

  private static IImLog Log => ServiceLocator.Instance.Log;

  #endregion

  #region Public Methods

  /// <summary>
  /// Extracts the audio features for a single track. Returns <c>null</c> if the file cannot be
  /// decoded or analysed. If <paramref name="existingBpm"/> is greater than zero it is used as
  /// is, otherwise the BPM is calculated from the audio.
  /// </summary>
  public static AudioFeatures? Extract(string filename, CancellationToken token, float existingBpm = 0f) =>
      Extract(filename, token, existingBpm, true, false).Features;

  /// <summary>
  /// Extracts the audio features and/or the Camelot key for a single track. Always returns the
  /// BPM (either computed or echoed back). When only BPM is requested (<paramref name="needsTemperature"/>
  /// and <paramref name="needsKey"/> are both false), the spectral pass is skipped entirely, which is
  /// cheaper than running the full extractor.
  /// </summary>
  public static (AudioFeatures? Features, string? Key, float Bpm) Extract(
    string filename, CancellationToken token, float existingBpm,
    bool needsTemperature, bool needsKey
  )
  {
    // A positive existingBpm skips the whole-file BPM decode, so callers that already know the
    // tempo pay only for the spectral or key pass.
    float bpm = existingBpm > 0f
      ? existingBpm
      : CalculateBpm(filename, token);

    if (token.IsCancellationRequested) { return (null, null, bpm); }

    // With neither output requested the BPM is the only result, so no stream is opened for
    // spectral or key analysis.
    if (!needsTemperature && !needsKey) { return (null, null, bpm); }

    List<PerWindowFeatures> windows;
    string? key = null;

    if (needsKey)
    {
      // Run the temperature analysis and the KeyFinder chromagram in a single file decode. The
      // chromagram sees every frame of the file (not just the temperature windows), which is what
      // you want for key — the spectral descriptors still sample only the configured windows.
      (windows, KeyChord keyChord) = RunMergedDecode(filename, needsTemperature, token);
      key = CamelotWheel.KeyChordToCamelotWheel(keyChord);
      // An empty Camelot string is reported as null, so callers only need to test for null.
      if (string.IsNullOrEmpty(key)) { key = null; }
    }
    else
    {
      // Each window below opens its own decode stream and seeks, so a track with seven fractions
      // is opened seven times.
      windows = new List<PerWindowFeatures>(AnalysisStartFractions.Length);

      foreach (double startFraction in AnalysisStartFractions)
      {
        if (token.IsCancellationRequested) { return (null, null, bpm); }

        // A window that fails (a stream that won't open, a track of 0.5 s or less, no samples or
        // no usable FFT frame) is left out rather than aborting the track.
        if (TryAnalyseWindow(filename, startFraction, out var window)) { windows.Add(window); }
      }
    }

    if (!needsTemperature) { return (null, key, bpm); }

    if (windows.Count == 0) { return (null, key, bpm); }

    // Drop the quietest window so that a silent intro or break does not drag the aggregate down.
    // Only one window is ever dropped, so the rest stay representative.
    if (windows.Count > 1)
    {
      // The first of several equally quiet windows is the one dropped, since the comparison is
      // strict. With seven windows, six reach Aggregate.
      int lowestRmsIndex = 0;

      for (int i = 1; i < windows.Count; i++)
      {
        if (windows[i].Rms < windows[lowestRmsIndex].Rms) { lowestRmsIndex = i; }
      }

      windows.RemoveAt(lowestRmsIndex);
    }

    AudioFeatures result = Aggregate(windows, bpm);

    Log.Debug($"[AudioAnalysis] {Path.GetFileName(filename)} → "
      + $"BPM={result.Bpm:F1} Loud={result.LoudnessDb:F1}dB Centroid={result.Centroid:F0}Hz "
      + $"Flux={result.Flux:F4} Onsets/s={result.OnsetsPerSecond:F2} "
      + $"Crest={result.CrestFactor:F2} Sub={result.SubRatio:F3} Bass={result.BassRatio:F3} Kick={result.KickRatio:F3} "
      + $"Key={key}");

    return (result, key, bpm);
  }

  #endregion

  #region Methods

  private static float CalculateBpm(string filename, CancellationToken token)
  {
    int chan = 0;

    try
    {
      // This is a plain decode (no float flag) because BASS_FX only needs the stream as a source
      // for its own BPM scan.
      chan = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE);
      if (chan == 0) { return 0f; }

      long len = Bass.BASS_ChannelGetLength(chan);
      double duration = Bass.BASS_ChannelBytes2Seconds(chan, len);

      // The progress callback is the only point where cancellation can interrupt the BPM scan. It
      // ends the decoding source so the scan returns early, and the result is then reported as 0.
      BPMPROGRESSPROC proc = (idx, pct, user) => { if (token.IsCancellationRequested) { Bass.BASS_ChannelStop(chan); } };

      // BASS_FX_FREESOURCE ties the source stream's lifetime to the BPM handle, so
      // BASS_FX_BPM_Free releases both.
      float bpm = BassFx.BASS_FX_BPM_DecodeGet(chan, 0, duration, HeliumGlobal.GetBpmRange(),
        BASSFXBpm.BASS_FX_BPM_BKGRND | BASSFXBpm.BASS_FX_BPM_MULT2 | BASSFXBpm.BASS_FX_FREESOURCE, proc, IntPtr.Zero);

      BassFx.BASS_FX_BPM_Free(chan);
      // The handle is cleared once freed so the finally block does not reset or free it a second
      // time.
      chan = 0;

      if (token.IsCancellationRequested) { return 0f; }

      return HeliumGlobal.Instance.CorrectBpm(bpm);
    }
    catch (OperationCanceledException)
    {
      return 0f;
    }
    catch
    {
      return 0f;
    }
    finally
    {
      // This path is only reached when the scan threw before BASS_FX_BPM_Free, so the source still
      // has to be released here.
      if (chan != 0)
      {
        BassFx.BASS_FX_BPM_CallbackReset(chan);
        Bass.BASS_StreamFree(chan);
      }
    }
  }

  private static bool TryAnalyseWindow(string filename, double startFraction, out PerWindowFeatures features)
  {
    features = default;

    // The float flag makes GetData fill a float[] directly, which is why byte counts below are
    // divided by 4.
    int chan = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
    if (chan == 0) { return false; }

    try
    {
      long len = Bass.BASS_ChannelGetLength(chan);
      double duration = Bass.BASS_ChannelBytes2Seconds(chan, len);
      // Tracks of 0.5 s or less are rejected as too short to give a meaningful window.
      if (duration <= 0.5) { return false; }

      BASS_CHANNELINFO info = new();
      Bass.BASS_ChannelGetInfo(chan, info);
      int sampleRate = info.freq > 0 ? info.freq : 44_100;

      // Seek to a fixed fraction of the track and analyse up to AnalysisWindowSeconds from there.
      double startSeconds = Math.Max(0d, duration * startFraction);
      long startByte = Bass.BASS_ChannelSeconds2Bytes(chan, startSeconds);
      Bass.BASS_ChannelSetPosition(chan, startByte);
      // The window is clamped to the track end. In a 60 s track the 0.9 fraction starts at 54 s
      // and covers only 6 s, and AnalyzedSeconds records 6, not 8.
      double endSeconds = Math.Min(duration, startSeconds + AnalysisWindowSeconds);

      // A-weighting table for this window's actual FFT layout (bins × bin-step are stable across
      // tracks at 44.1 kHz + FFT 4096, but rebuilding per track keeps us robust to other rates).
      float[] aWeight = AWeightingFilter.BuildTable(sampleRate, FftBins);
      // At 44.1 kHz, 44100 / 4096 ≈ 10.77 Hz per bin. With that step the 16 kHz cut-off is reached
      // near bin 1486, sub-bass covers bins 2–5, bass bins 6–23 and kick bins 4–11.
      double binStepHz = sampleRate / (double)FftSize;

      float[] wPcm = new float[PcmBufferSize];
      float[] fftCur = new float[FftBins];
      float[] fftPrev = new float[FftBins];
      bool hasPrev = false;
      List<float> fluxSeries = new(128);

      // Per-window accumulators.
      double sumSquares = 0;
      float peak = 0;
      long sampleCount = 0;
      double aWeightedSumSq = 0;   // Σ mag · A(f) · mag · A(f) over the window
      double aWeightGainSum = 0;   // Σ A(f) over the window
      double centroidMean = 0;     // Welford online — running mean of per-frame centroid
      double centroidM2   = 0;     // Welford online — running sum of squared deviations (for stddev)
      int centroidN = 0;
      double subEnergy = 0;
      double bassEnergy = 0;
      double kickEnergy = 0;
      double totalEnergy = 0;

      while (true)
      {
        long pos = Bass.BASS_ChannelGetPosition(chan);
        double posAt = Bass.BASS_ChannelBytes2Seconds(chan, pos);
        // The position is read before each block, so the window ends at the first block that
        // starts at or after endSeconds, and the last block may run past it.
        if (posAt >= endSeconds) { break; }

        // The length is in bytes: 16,384 floats × 4 = 65,536 bytes. For stereo 44.1 kHz that is
        // 8,192 frames, about 0.19 s per block.
        int bytes = Bass.BASS_ChannelGetData(chan, wPcm, wPcm.Length * 4);
        if (bytes <= 0) { break; }
        int gotDec = bytes / 4;

        for (int i = 0; i < gotDec; i++)
        {
          float s = wPcm[i];
          sumSquares += (double)s * s;
          float a = s < 0 ? -s : s;
          if (a > peak) { peak = a; }
        }
        sampleCount += gotDec;

        // One FFT frame is taken per PCM block, so spectral descriptors are sampled about every
        // 0.19 s, not on every sample.
        if (Bass.BASS_ChannelGetData(chan, fftCur, (int)FftFlag) > 0)
        {
          double frameAWeightedSumSq = 0;
          double frameGainSum = 0;
          double frameMagSum = 0;
          double frameBinFreq = 0;
          double frameFlux = 0;
          double frameSubEnergy = 0;
          double frameBassEnergy = 0;
          double frameKickEnergy = 0;
          double frameTotalEnergy = 0;         // Σ m² over 0–16 kHz; denominator for sub/bass/kick ratios

          for (int i = 0; i < FftBins; i++)
          {
            float m = fftCur[i];
            // Magnitudes are folded to non-negative before use so the centroid weights and flux
            // differences cannot go negative.
            if (m < 0) { m = -m; }

            double freqHz = i * binStepHz;
            // Bins above 16 kHz are excluded from every spectral total, including the band-ratio
            // denominator.
            if (freqHz > TotalBandMaxHz) { break; }

            float wgt = aWeight[i];
            frameAWeightedSumSq += m * wgt * (m * wgt);
            frameGainSum += wgt;
            frameMagSum += m;
            frameBinFreq += freqHz * m;

            // Accumulate per-frame energy in each low-frequency band; frame 0 already
            // contributes even though it has no predecessor for flux.
            double power = (double)m * m;
            frameTotalEnergy += power;
            if (freqHz >= SubBandMinHz  && freqHz <= SubBandMaxHz)  { frameSubEnergy += power; }
            if (freqHz >= BassBandMinHz && freqHz <= BassBandMaxHz) { frameBassEnergy += power; }
            if (freqHz >= KickBandMinHz && freqHz <= KickBandMaxHz) { frameKickEnergy += power; }

            if (hasPrev)
            {
              float d = m - fftPrev[i];
              // Only rises in magnitude count toward flux (half-wave rectified), so decaying notes
              // don't register as new onsets.
              if (d > 0) { frameFlux += d; }
            }
          }

          // --- Per-frame descriptors, accumulated as windowed online totals. ---
          aWeightedSumSq += frameAWeightedSumSq;
          aWeightGainSum += frameGainSum;
          subEnergy += frameSubEnergy;
          bassEnergy += frameBassEnergy;
          kickEnergy += frameKickEnergy;
          totalEnergy += frameTotalEnergy;

          // Per-frame feature → contribute to running means via Welford.
          if (frameMagSum > 0)
          {
            // A silent frame (zero magnitude sum) has no defined centroid and is skipped. This is
            // why CentroidFrameCount can be lower than the number of FFT frames.
            double centroidFrame = frameBinFreq / frameMagSum;
            centroidN++;
            double cMean_delta = centroidFrame - centroidMean;
            // Welford update: the mean moves by delta / n, and M2 grows by the old delta times the
            // new deviation. Frames at 1000 Hz and 3000 Hz give mean 2000 and M2 = 2,000,000.
            centroidMean += cMean_delta / centroidN;
            centroidM2   += cMean_delta * (centroidFrame - centroidMean);
          }

          if (hasPrev)
          {
            // The first frame has no predecessor, so the flux series is one shorter than the
            // number of FFT frames.
            fluxSeries.Add((float)frameFlux);
          }

          // The copy must come after the flux loop, because that loop compares against the
          // previous frame.
          Array.Copy(fftCur, fftPrev, FftBins);
          hasPrev = true;
        }
      }

      // A window with no samples or no non-silent FFT frame is reported as a failure, so it never
      // reaches Aggregate.
      if (sampleCount == 0 || centroidN == 0) { return false; }

      float rms = (float)Math.Sqrt(sumSquares / sampleCount);
      double fluxMean = 0;

      if (fluxSeries.Count > 0)
      {
        double sum = 0;
        foreach (float flux in fluxSeries) { sum += flux; }
        fluxMean = sum / fluxSeries.Count;
      }

      features = new PerWindowFeatures(
        Rms: rms,
        Peak: peak,
        AWeightedSumSq: aWeightedSumSq,
        AWeightGainSum: aWeightGainSum,
        SampleCount: sampleCount,
        CentroidMean: centroidMean,
        CentroidSumSq: centroidM2,
        CentroidFrameCount: centroidN,
        FluxMean: fluxMean,
        FluxFrameCount: fluxSeries.Count,
        OnsetCount: CountOnsets(fluxSeries),
        AnalyzedSeconds: endSeconds - startSeconds,
        SubEnergy: subEnergy,
        BassEnergy: bassEnergy,
        KickEnergy: kickEnergy,
        TotalEnergy: totalEnergy
      );
      return true;
    }
    catch
    {
      return false;
    }
    finally
    {
      Bass.BASS_StreamFree(chan);
    }
  }

  private readonly record struct PerWindowFeatures(
    float Rms,
    float Peak,
    double AWeightedSumSq,
    double AWeightGainSum,
    long SampleCount,
    double CentroidMean,
    double CentroidSumSq,
    int CentroidFrameCount,
    double FluxMean,
    int FluxFrameCount,
    int OnsetCount,
    double AnalyzedSeconds,
    double SubEnergy,
    double BassEnergy,
    double KickEnergy,
    double TotalEnergy
  );

  /// <summary>
  /// This holds the same running totals as the locals in TryAnalyseWindow, one instance per window,
  /// so a single sequential decode can feed several windows.
  /// </summary>
  private sealed class WindowAccumulator
  {
    public readonly List<float> FluxSeries = new(128);
    public readonly float[] FftPrev = new float[FftBins];

    public double SumSquares;
    public float Peak;
    public long Samples;
    public double AWeightedSumSq;
    public double AWeightGainSum;
    public double CentroidMean;
    public double CentroidM2;
    public int CentroidN;
    public bool HasPrev;
    public double SubEnergy;
    public double BassEnergy;
    public double KickEnergy;
    public double TotalEnergy;

    public PerWindowFeatures ToFeatures(double analyzedSeconds)
    {
      // An empty accumulator yields an all-zero record rather than throwing.
      if (Samples == 0 || CentroidN == 0)
      {
        return default;
      }

      float rms = (float)Math.Sqrt(SumSquares / Samples);
      double fluxMean = 0;

      if (FluxSeries.Count > 0)
      {
        double sum = 0;
        foreach (float flux in FluxSeries) { sum += flux; }
        fluxMean = sum / FluxSeries.Count;
      }

      return new PerWindowFeatures(
        Rms: rms,
        Peak: Peak,
        AWeightedSumSq: AWeightedSumSq,
        AWeightGainSum: AWeightGainSum,
        SampleCount: Samples,
        CentroidMean: CentroidMean,
        CentroidSumSq: CentroidM2,
        CentroidFrameCount: CentroidN,
        FluxMean: fluxMean,
        FluxFrameCount: FluxSeries.Count,
        OnsetCount: CountOnsets(FluxSeries),
        AnalyzedSeconds: analyzedSeconds,
        SubEnergy: SubEnergy,
        BassEnergy: BassEnergy,
        KickEnergy: KickEnergy,
        TotalEnergy: TotalEnergy
      );
    }
  }

  /// <summary>
  /// Single-pass decode that drives both the temperature analysis (per-window spectral features
  /// — see <see cref="TryAnalyseWindow"/> for the per-window pipeline) and the KeyFinder
  /// chromagram from the same PCM stream. The chromagram sees every full decoded block (not just the temperature
  /// windows) so it gets a fair distribution across the track — critical for correct DJ key
  /// detection. Returns an empty per-window list with <see cref="KeyChord.None"/> if the file cannot
  /// be opened or decoded.
  /// </summary>
  private static (List<PerWindowFeatures> windows, KeyChord key) RunMergedDecode(
    string filename, bool needsTemperature, CancellationToken token)
  {
    // Float decode with a prescan so positions are accurate throughout the file.
    int chan = Bass.BASS_StreamCreateFile(
      filename, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_STREAM_PRESCAN | BASSFlag.BASS_SAMPLE_FLOAT);

    // An unopenable file yields no windows and no key, matching the failure result of the handlers
    // below.
    if (chan == 0) { return ([], KeyChord.None); }

    try
    {
      long length = Bass.BASS_ChannelGetLength(chan);
      double totalSeconds = Bass.BASS_ChannelBytes2Seconds(chan, length);

      BASS_CHANNELINFO info = new();
      Bass.BASS_ChannelGetInfo(chan, info);
      int sampleRate = info.freq > 0 ? info.freq : 44_100;
      // Mono or missing channel info falls back to two channels only when BASS reports zero.
      uint channels = (uint)(info.chans > 0 ? info.chans : 2);

      // Windows are only built when the caller actually wants the temperature output, which
      // keeps the KeyFinder's pass of the file independent of that choice.
      (double Start, double End)[] starts = needsTemperature
        ? Array.ConvertAll(AnalysisStartFractions, f =>
      {
        double analysisStart = Math.Max(0d, totalSeconds * f);
        double analysisEnd = Math.Min(totalSeconds, analysisStart + AnalysisWindowSeconds);
        return (analysisStart, analysisEnd);
      })
        : Array.Empty<(double, double)>();

      WindowAccumulator[] windowAccs = new WindowAccumulator[starts.Length];

      for (int i = 0; i < windowAccs.Length; i++) { windowAccs[i] = new WindowAccumulator(); }

      float[]? aWeight = needsTemperature ? AWeightingFilter.BuildTable(sampleRate, FftBins) : null;
      double binStepHz = sampleRate / (double)FftSize;

      // Single AudioData instance reused across all chromagram updates; each full PCM block
      // overwrites its samples before the progressive chromagram update.
      using AudioData audioData = new();

      audioData.SetFrameRate((uint)sampleRate);
      audioData.SetChannels(channels);
      // The sample count is fixed at one full block. This is why only blocks of exactly
      // PcmBufferSize samples are passed to the chromagram below.
      audioData.AddToSampleCount(PcmBufferSize);

      using KeyFinder keyFinder = new();
      using Workspace workspace = new();

      float[] wPcm = new float[PcmBufferSize];
      float[]? fftCur = needsTemperature ? new float[FftBins] : null;

      // On cancellation the loop ends early. The key is then reported as None, while windows
      // already accumulated are still returned.
      while (!token.IsCancellationRequested)
      {
        long pos = Bass.BASS_ChannelGetPosition(chan);
        double posAt = Bass.BASS_ChannelBytes2Seconds(chan, pos);

        int bytes = Bass.BASS_ChannelGetData(chan, wPcm, wPcm.Length * 4);
        if (bytes <= 0) { break; }

        int samplesRead = bytes / 4;

        // A short final block is left out of the chromagram, since AudioData's sample count cannot
        // shrink to match it.
        if (samplesRead == PcmBufferSize)
        {
          for (int i = 0; i < samplesRead; i++) { audioData.SetSample((uint)i, wPcm[i]); }

          keyFinder.ProgressiveChromagram(audioData, workspace);
        }

        if (needsTemperature)
        {
          // The block goes to the first window whose span contains its start position.
          for (int i = 0; i < starts.Length; i++)
          {
            (double start, double end) = starts[i];
            // A block belongs to a window by its start position only. When fractions sit closer
            // than 8 s apart (0.8 and 0.9 in a 60 s track, 48–56 s and 54–60 s), the overlap goes
            // to the earlier window.
            if (posAt < start || posAt >= end) { continue; }

            AccumulateBlock(windowAccs[i], chan, wPcm, samplesRead, fftCur!, aWeight!, binStepHz);
            break;
          }
        }
      }

      keyFinder.FinalChromagram(workspace);

      KeyChord key = token.IsCancellationRequested ? KeyChord.None : keyFinder.KeyOfChromagram(workspace);

      List<PerWindowFeatures> windows = new(windowAccs.Length);

      for (int i = 0; i < windowAccs.Length; i++)
      {
        // Windows that no block started inside are left out, for example when the whole file
        // decodes in fewer blocks than there are windows.
        if (windowAccs[i].Samples == 0) { continue; }
        (double start, double end) = starts[i];
        double analyzedSeconds = end - start;
        windows.Add(windowAccs[i].ToFeatures(analyzedSeconds));
      }

      return (windows, key);
    }
    catch (DllNotFoundException ex)
    {
      // KeyFinder native dependency not available on this platform/architecture.
      Log.Warning($"[AudioAnalysis] KeyFinder native dependency unavailable for \"{filename}\": {ex.Message}");
      return ([], KeyChord.None);
    }
    catch (SEHException ex)
    {
      // A native failure in KeyFinder surfaces as an SEHException. Warn and degrade.
      Log.Warning($"[AudioAnalysis] KeyFinder native call failed for \"{filename}\": {ex.Message}");
      // Native faults are logged as warnings and downgraded to "no key, no windows", so a
      // KeyFinder failure does not fail the track's BPM.
      return ([], KeyChord.None);
    }
    catch (Exception ex)
    {
      Log.Error($"[AudioAnalysis] Exception in RunMergedDecode for \"{filename}\"", ex);
      return ([], KeyChord.None);
    }
    finally
    {
      Bass.BASS_StreamFree(chan);
    }
  }

  /// <summary>
  /// This is the per-block body of TryAnalyseWindow's loop, run against a caller-owned accumulator.
  /// The stream's current position determines which audio the FFT request reads.
  /// </summary>
  private static void AccumulateBlock(WindowAccumulator acc,
    int stream, float[] pcm, int samplesRead, float[] fftCur,
    float[] aWeight, double binStepHz)
  {
    for (int i = 0; i < samplesRead; i++)
    {
      float s = pcm[i];
      acc.SumSquares += (double)s * s;
      float a = s < 0 ? -s : s;
      if (a > acc.Peak) { acc.Peak = a; }
    }
    acc.Samples += samplesRead;

    // When no FFT frame is available, the block still counts toward RMS, peak and sample count,
    // but not toward the spectral totals.
    if (Bass.BASS_ChannelGetData(stream, fftCur, (int)FftFlag) <= 0) { return; }

    double frameAWeightedSumSq = 0;
    double frameGainSum = 0;
    double frameMagSum = 0;
    double frameBinFreq = 0;
    double frameFlux = 0;
    double frameSubEnergy = 0;
    double frameBassEnergy = 0;
    double frameKickEnergy = 0;
    double frameTotalEnergy = 0;

    for (int i = 0; i < FftBins; i++)
    {
      float m = fftCur[i];
      if (m < 0) { m = -m; }

      double freqHz = i * binStepHz;
      if (freqHz > TotalBandMaxHz) { break; }

      float wgt = aWeight[i];
      frameAWeightedSumSq += m * wgt * (m * wgt);
      frameGainSum += wgt;
      frameMagSum += m;
      frameBinFreq += freqHz * m;

      // Low-frequency band energies; frame 0 already contributes to the denominator.
      double power = (double)m * m;
      frameTotalEnergy += power;
      if (freqHz >= SubBandMinHz  && freqHz <= SubBandMaxHz)  { frameSubEnergy += power; }
      if (freqHz >= BassBandMinHz && freqHz <= BassBandMaxHz) { frameBassEnergy += power; }
      if (freqHz >= KickBandMinHz && freqHz <= KickBandMaxHz) { frameKickEnergy += power; }

      if (acc.HasPrev)
      {
        float d = m - acc.FftPrev[i];
        if (d > 0) { frameFlux += d; }
      }
    }

    acc.AWeightedSumSq += frameAWeightedSumSq;
    acc.AWeightGainSum += frameGainSum;

    if (frameMagSum > 0)
    {
      double centroidFrame = frameBinFreq / frameMagSum;
      acc.CentroidN++;
      double cMean_delta = centroidFrame - acc.CentroidMean;
      acc.CentroidMean += cMean_delta / acc.CentroidN;
      acc.CentroidM2 += cMean_delta * (centroidFrame - acc.CentroidMean);
    }

    if (acc.HasPrev)
    {
      acc.FluxSeries.Add((float)frameFlux);
    }

    acc.SubEnergy += frameSubEnergy;
    acc.BassEnergy += frameBassEnergy;
    acc.KickEnergy += frameKickEnergy;
    acc.TotalEnergy += frameTotalEnergy;

    // The previous spectrum is kept per accumulator, so flux never compares frames from two
    // different windows.
    Array.Copy(fftCur, acc.FftPrev, FftBins);
    acc.HasPrev = true;
  }

  private static int CountOnsets(List<float> flux)
  {
    // The first and last entries can't be local maxima because they lack a neighbour, so fewer
    // than three entries can never produce an onset.
    if (flux.Count < 3) { return 0; }

    // Mean and stddev across the window's positive-flux series.
    double sum = 0;
    foreach (float v in flux) { sum += v; }
    double mean = sum / flux.Count;

    double varianceSum = 0;
    foreach (float v in flux)
    {
      double d = v - mean;
      varianceSum += d * d;
    }
    // This is the population standard deviation (divided by n, not n − 1).
    double stddev = Math.Sqrt(varianceSum / flux.Count);

    // A flux frame is a peak if it's strictly above the mean + 1.5σ and is a local maximum
    // (>= both neighbours).
    double threshold = mean + 1.5 * stddev;

    int onsets = 0;
    for (int i = 1; i < flux.Count - 1; i++)
    {
      float v = flux[i];
      // With mean 10 and σ 4 the threshold is 16. A frame of 16 is rejected, while 17 counts if
      // neither neighbour is larger. Equal neighbours still count, so a flat plateau above the
      // threshold can yield several onsets.
      if (v <= threshold) { continue; }
      if (v < flux[i - 1] || v < flux[i + 1]) { continue; }

      onsets++;
    }

    return onsets;
  }

  private static AudioFeatures Aggregate(IReadOnlyList<PerWindowFeatures> windows, float bpm)
  {
    double totalAWeightedSumSq = 0;
    double totalAWeightGainSum = 0;
    double fluxMeanSum = 0;
    int fluxMeanCount = 0;
    double centroidMeanSum = 0;
    double centroidVarSum = 0;
    int centroidMeanCount = 0;
    int totalOnsets = 0;
    double totalAnalyzed = 0;
    double crestRatioSum = 0;
    int crestAggregated = 0;

    // Band-energy accumulators: summed across all windows so the ratios represent the
    // energy distribution over every analysed window.
    double totalSubEnergy = 0;
    double totalBassEnergy = 0;
    double totalKickEnergy = 0;
    double totalEnergy = 0;

    foreach (PerWindowFeatures w in windows)
    {
      totalAWeightedSumSq += w.AWeightedSumSq;
      totalAWeightGainSum += w.AWeightGainSum;

      if (w.FluxFrameCount > 0)
      {
        fluxMeanSum += w.FluxMean;
        fluxMeanCount++;
      }

      if (w.CentroidFrameCount > 0)
      {
        centroidMeanSum += w.CentroidMean;
        // CentroidSumSq / CentroidFrameCount is the window's population variance of per-frame
        // centroid.
        centroidVarSum += w.CentroidSumSq / w.CentroidFrameCount;
        centroidMeanCount++;
      }

      totalOnsets += w.OnsetCount;
      totalAnalyzed += w.AnalyzedSeconds;

      // Near-silent windows are left out of the crest factor, because peak / RMS becomes unbounded
      // as RMS approaches zero.
      if (w.Rms > Epsilon)
      {
        crestRatioSum += w.Peak / w.Rms;
        crestAggregated++;
      }

      totalSubEnergy += w.SubEnergy;
      totalBassEnergy += w.BassEnergy;
      totalKickEnergy += w.KickEnergy;
      totalEnergy += w.TotalEnergy;
    }

    // Loudness: RMS of the A-weighted spectrum across all windows, normalised by the summed
    // weighting gain, in dB.
    float loudnessDb;
    if (totalAWeightedSumSq > 0 && totalAWeightGainSum > 0)
    {
      double rms = Math.Sqrt(totalAWeightedSumSq / totalAWeightGainSum);
      // The RMS is floored at 1e-9 (−180 dB) before the log. For example, an RMS of 0.1 gives −20
      // dB.
      loudnessDb = (float)(20.0 * Math.Log10(Math.Max(rms, 1e-9)));
    }
    else
    {
      // With no weighted energy at all, loudness is pinned to −90 dB rather than −∞.
      loudnessDb = -90f;
    }

    // Centroid: linear mean across windows. Stddev is the root of the mean per-window variance.
    float centroidAgg = centroidMeanCount > 0 ? (float)(centroidMeanSum / centroidMeanCount) : 0f;
    float centroidStddev = centroidMeanCount > 0
      ? (float)Math.Sqrt(Math.Max(0, centroidVarSum / centroidMeanCount))
      : 0f;

    float fluxAgg = fluxMeanCount > 0 ? (float)(fluxMeanSum / fluxMeanCount) : 0f;

    // Onsets are averaged over the analysed time, not the track length. Six 8 s windows with 48
    // onsets in total give 1.0 onset per second.
    float onsetsPerSecond = totalAnalyzed > 0 ? (float)(totalOnsets / totalAnalyzed) : 0f;
    float crestAgg = crestAggregated > 0 ? (float)(crestRatioSum / crestAggregated) : 0f;

    // Band ratios: share of the 0–16 kHz energy in the sub-bass, bass and kick bands. Being
    // ratios, they are independent of the recording level.
    float subRatioAgg = totalEnergy > 0 ? (float)(totalSubEnergy / totalEnergy) : 0f;
    // The bands overlap (kick spans parts of sub-bass and bass), so the three ratios can add up to
    // more than their union and are not meant to sum to 1.
    float bassRatioAgg = totalEnergy > 0 ? (float)(totalBassEnergy / totalEnergy) : 0f;
    float kickRatioAgg = totalEnergy > 0 ? (float)(totalKickEnergy / totalEnergy) : 0f;

    return new AudioFeatures(
      LoudnessDb: loudnessDb,
      Centroid: centroidAgg,
      CentroidStd: centroidStddev,
      Flux: fluxAgg,
      OnsetsPerSecond: onsetsPerSecond,
      Bpm: bpm,
      CrestFactor: crestAgg,
      SubRatio: subRatioAgg,
      BassRatio: bassRatioAgg,
      KickRatio: kickRatioAgg
    );
  }

  #endregion
}
