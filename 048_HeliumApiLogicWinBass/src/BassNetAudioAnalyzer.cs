using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Audio.Analysis;
using Keyfinder;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

namespace Helium.Api.Logic.Win.Bass;

using Bass = Un4seen.Bass.Bass;

/// <summary>
/// Decodes a song with BASS and derives its tempo, the per-window features that
/// feed the temperature score and, on request, its musical key from a
/// libKeyFinder chromagram. When the key is requested, the key and the
/// temperature windows share a single decode pass.
///
/// The tempo comes from BASS_FX_BPM_DecodeGet over the whole file; a result of
/// 0 means no tempo could be found.
///
///   - <see cref="AnalysisWindowSeconds"/> sets the length of each temperature window.
///
///   - <see cref="AnalysisStartFractions"/> lists the window offsets as fractions
///     of the song length; the quietest window (lowest RMS) is dropped and the
///     remaining windows are aggregated.
///
///   - <see cref="FftSize"/> / <see cref="FftBins"/> set the FFT resolution and
///     must match the table size passed to <see cref="AWeightingFilter.BuildTable"/>.
/// </summary>
public sealed class BassNetAudioAnalyzer (
    IFileSystem fileSystem,
    IApiConfiguration apiConfiguration,
    IImLog log)
    : IAudioAnalyzer
{
    private readonly IFileSystem _fileSystem = fileSystem;
    private readonly IApiConfiguration _apiConfiguration = apiConfiguration;
    private readonly IImLog _log = log;

    // Temperature analysis window: length and the candidate offsets within
    // the song at which a window starts.
    private const double AnalysisWindowSeconds = 8.0;
    private static readonly double[] AnalysisStartFractions = [.15, .30, .425, .55, .675, .80, .90];

    // BASS FFT size; FftBins must stay in lockstep with AWeightingFilter.BuildTable's nBins.
    private const int FftSize = 4096;
    private const int FftBins = FftSize / 2;
    private const BASSData FftFlag = BASSData.BASS_DATA_FFT4096;

    // PCM decode buffer size in floats. The KeyFinder audio buffer is sized to
    // the same block, so each full block is one chromagram update.
    private const int PcmBufferSize = 16384;

    private const float Epsilon = 1e-6f;

    // Hz ranges per band.
    private const float SubBandMinHz = 20;
    private const float SubBandMaxHz = 60;
    private const float BassBandMinHz = 60;
    private const float BassBandMaxHz = 250;
    // Kick energy in the 40-120 Hz band.
    private const float KickBandMinHz = 40;
    private const float KickBandMaxHz = 120;
    // Upper edge of the spectrum taken into account; also the denominator of
    // the band fractions.
    private const float TotalBandMaxHz = 16000;

    private static readonly List<BassPlugin> Plugins =
    [
        new("bass_aac.dll"),
        new("bass_fx.dll"),
        new("bass_alac.dll"),
        new("bassape.dll"),
        new("bass_mpc.dll"),
        new("bass_wma.dll"),
        new("bass_wv.dll"),
        new("bass_flac.dll"),
    ];

    /// <summary>
    /// Plugins are loaded from the subfolder that matches the process bitness, since a native DLL
    /// must match it.
    /// </summary>
    private string DllPath => _fileSystem.PathCombine(_apiConfiguration.BassBinariesRootPath, Environment.Is64BitProcess ? "x64" : "x86");

    public AudioAnalysisResult Analyze(string filename)
        => Analyze(filename, needsTemperature: true, needsKey: false);

    public AudioAnalysisResult Analyze(string filename, bool needsTemperature, bool needsKey)
    {
        _log.Info($"[BPM] BassNetAudioAnalyzer.Analyze starting for \"{filename}\"");

        if (!File.Exists(filename))
        {
            _log.Warning($"[BPM] File not found: \"{filename}\" — analysis aborted");
            // All zeros with a null key is the result for a missing file. Callers cannot tell it
            // apart from a silent song by the numbers alone.
            return new AudioAnalysisResult(0, 0, 0, 0, null);
        }

        // BASS is process-global, so every caller holds this lock while BASS is initialised, used
        // and freed. Without it, one call's BASS_Free in the finally block could tear down a
        // device that another thread is still decoding on.
        lock (BassNativeLock.Instance)
        {
            // Registration runs before BASS_Init on every call.
            BassNet.Registration("registrant@example.example", "BASS_REGISTRATION_KEY");
            // BASS_Init fails with BASS_ERROR_ALREADY when another caller in the
            // same process already initialised the device. BASS is process-global,
            // so ALREADY counts as success.
            bool initialized = Bass.BASS_Init(0, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
            BASSError initError = Bass.BASS_ErrorGetCode();

            if (initError == BASSError.BASS_ERROR_ALREADY)
                _log.Debug("[BPM] BASS_Init: already initialised (expected for concurrent calls)");
            else
                _log.Info($"[BPM] BASS_Init: initialized={initialized} lastError={initError}");

            // The throw happens before the try block, so neither FreePlugins nor BASS_Free runs on
            // this path.
            if (!initialized && initError != BASSError.BASS_ERROR_ALREADY)
                throw new InvalidOperationException($"Unable to initialize BASS. Error: {initError}");

            try
            {
                LoadPlugins();
                float bpm = DetectBpm(filename);
                _log.Info($"[BPM] DetectBpm result: {bpm:F2} BPM");

                // Per-window raw counters, one entry per analysed window.
                // needsKey runs the key detection and, if needsTemperature is
                // set too, the window scan in one decode pass via RunMergedDecode;
                // needsTemperature alone decodes each window separately.
                List<PerWindowFeatures> windows;
                string? key = null;

                if (needsKey)
                {
                    var (merged, keyChord) = RunMergedDecode(filename, needsTemperature);
                    windows = merged;

                    // Store null instead of an empty key.
                    key = CamelotWheel.KeyChordToCamelotWheel(keyChord);
                    // CamelotWheel may return an empty string, for example for silence. The result
                    // stores null instead.
                    if (string.IsNullOrEmpty(key))
                        key = null;
                }
                else if (needsTemperature)
                {
                    windows = new List<PerWindowFeatures>(AnalysisStartFractions.Length);
                    foreach (var startFraction in AnalysisStartFractions)
                    {
                        if (TryAnalyseWindow(filename, startFraction, out PerWindowFeatures features))
                            windows.Add(features);
                    }
                }
                else
                {
                    windows = new List<PerWindowFeatures>();
                }

                // When no temperature is requested, features stay default, which reports as empty.
                // The score is then 0 and loudness and centroid are passed through as 0.
                AudioFeatures features2 = needsTemperature ? AggregateOrEmpty(windows, bpm) : default;
                _log.Info($"[BPM] ExtractFeatures result: IsEmpty={features2.IsEmpty} LoudnessDb={features2.LoudnessDb:F2} Centroid={features2.Centroid:F2}");

                var model = AudioAnalysisModelLoader.Current;
                // An empty aggregate is never scored, so the model only sees windows that produced
                // data.
                float score = features2.IsEmpty ? 0f : AudioFeatureScorer.Score(features2, model);
                _log.Info($"[BPM] Temperature score: {score:F4} (features.IsEmpty={features2.IsEmpty}) Key={key}");

                return new AudioAnalysisResult(bpm, score, features2.LoudnessDb, features2.Centroid, key);
            }
            finally
            {
                FreePlugins();
                // BASS is freed at the end of every call, so the next call initialises it again
                // and reloads the plugins.
                Bass.BASS_Free();
            }
        }
    }

    /// <summary>
    /// Drops the quietest window (lowest RMS) from <paramref name="windows"/>
    /// when there is more than one and aggregates the rest. Returns silence
    /// defaults for an empty list.
    /// </summary>
    private static AudioFeatures AggregateOrEmpty(List<PerWindowFeatures> windows, float bpm)
    {
        if (windows.Count == 0)
            return default;
        if (windows.Count > 1)
        {
            // A strict "<" resolves equal-RMS ties to the earliest window.
            int best = 0;
            for (int i = 1; i < windows.Count; i++)
            {
                if (windows[i].Rms < windows[best].Rms)
                    best = i;
            }
            // The quietest window is dropped so that a break or fade inside the song pulls the
            // aggregate less. With a single window nothing is dropped, so at least one window
            // always reaches Aggregate.
            windows.RemoveAt(best);
        }
        return Aggregate(windows, bpm);
    }

    private float DetectBpm(string filename)
    {
        int stream = 0;
        try
        {
            stream = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE);

            if (stream == 0)
            {
                BASSError code = Bass.BASS_ErrorGetCode();
                _log.Warning($"[BPM] BASS_StreamCreateFile returned 0 for \"{filename}\" — BASS error: {code}");
                return 0;
            }

            long length = Bass.BASS_ChannelGetLength(stream);
            double totalSeconds = Bass.BASS_ChannelBytes2Seconds(stream, length);
            _log.Info($"[BPM] Stream opened: totalSeconds={totalSeconds:F2}");

            // The tempo is measured over the whole stream, from 0 to totalSeconds. With
            // BASS_FX_FREESOURCE set, the stream is handed over to the BPM decoder.
            float calibrated = BassFx.BASS_FX_BPM_DecodeGet(stream, 0, totalSeconds, 120, BASSFXBpm.BASS_FX_FREESOURCE | BASSFXBpm.BASS_FX_BPM_BKGRND | BASSFXBpm.BASS_FX_BPM_MULT2, null, IntPtr.Zero);

            // Setting stream to 0 makes the finally block skip its cleanup. That cleanup only runs
            // when an exception leaves the stream open.
            BassFx.BASS_FX_BPM_Free(stream);
            stream = 0;
            return calibrated;
        }
        catch (Exception ex)
        {
            _log.Error($"[BPM] Exception in DetectBpm for \"{filename}\"", ex);
            return 0;
        }
        finally
        {
            if (stream != 0)
            {
                // The callback reset comes before the stream is freed.
                BassFx.BASS_FX_BPM_CallbackReset(stream);
                Bass.BASS_StreamFree(stream);
            }
        }
    }

    /// <summary>
    /// Decodes one feature window starting at <paramref name="startFraction"/>
    /// of the song and collects its raw counters: RMS and peak of the PCM,
    /// A-weighted spectral energy, spectral centroid mean and variance,
    /// spectral flux, onset count and band energies. Returns false when the
    /// file cannot be opened, is shorter than half a second, or the window
    /// yields no samples or no spectrum.
    /// </summary>
    private static bool TryAnalyseWindow(
        string filename,
        double startFraction,
        out PerWindowFeatures features)
    {
        features = default;

        int stream = Bass.BASS_StreamCreateFile(
            filename,
            0,
            0,
            BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);

        if (stream == 0)
            return false;

        try
        {
            long length = Bass.BASS_ChannelGetLength(stream);
            double totalSeconds = Bass.BASS_ChannelBytes2Seconds(stream, length);
            // Songs of half a second or less are rejected before any window is placed.
            if (totalSeconds <= 0.5)
                return false;

            // Use the stream's native sample rate for the A-weighting table and
            // the bin frequencies; fall back to 44.1 kHz if BASS reports none.
            var channelInfo = new BASS_CHANNELINFO();
            Bass.BASS_ChannelGetInfo(stream, channelInfo);
            int sampleRate = channelInfo.freq > 0 ? channelInfo.freq : 44100;

            // Windows that run past the end are clipped. For a 10 s song the 0.90 window covers 9
            // s to 10 s, so AnalyzedSeconds is 1, not 8.
            double windowStart = Math.Max(0.0, totalSeconds * startFraction);
            long startBytes = Bass.BASS_ChannelSeconds2Bytes(stream, windowStart);
            Bass.BASS_ChannelSetPosition(stream, startBytes);
            double windowEnd = Math.Min(totalSeconds, windowStart + AnalysisWindowSeconds);

            float[] aWeights = AWeightingFilter.BuildTable(sampleRate, FftBins);
            // Each FFT bin is sampleRate / 4096 wide, e.g. 44100 / 4096 ≈ 10.77 Hz per bin.
            double binStepHz = sampleRate / (double)FftSize;

            // Scratch buffers reused across every BASS_ChannelGetData call; the
            // stream decodes to 32-bit float samples.
            float[] pcm = new float[PcmBufferSize];
            var fftCur = new float[FftBins];
            var fftPrev = new float[FftBins];
            bool hasPrev = false;

            var flux = new List<float>(128);

            // Per-window accumulators. The centroid variance uses Welford's
            // online algorithm over the per-block centroids.
            double sumSquares = 0;
            float peak = 0;
            long samples = 0;
            double aWeightedSumSq = 0;
            double aWeightGainSum = 0;
            double centroidMean = 0;
            double centroidM2 = 0;
            int centroidN = 0;

            // Raw band energies (squared FFT magnitudes) for the sub, bass and
            // kick bands and for the whole spectrum up to TotalBandMaxHz.
            double subEnergy = 0;
            double bassEnergy = 0;
            double kickEnergy = 0;
            double totalEnergy = 0;

            // The loop stops on the position reached in seconds, so the last block may run past
            // windowEnd by up to one PCM block.
            while (Bass.BASS_ChannelBytes2Seconds(stream, Bass.BASS_ChannelGetPosition(stream)) < windowEnd)
            {
                // Read one PCM block; BASS returns the number of bytes decoded.
                int bytes = Bass.BASS_ChannelGetData(stream, pcm, pcm.Length * sizeof(float));
                if (bytes <= 0)
                    break;

                // Samples are interleaved across channels, so RMS and peak are taken over all
                // channels together.
                int samplesRead = bytes / sizeof(float);

                for (int i = 0; i < samplesRead; i++)
                {
                    float v = pcm[i];
                    sumSquares += (double)v * v;
                    float a = Math.Abs(v);
                    if (a > peak)
                        peak = a;
                }
                samples += samplesRead;

                // The FFT is taken from the decoder's position after the PCM read, so it describes
                // the audio that follows the block just measured.
                int fftBytes = Bass.BASS_ChannelGetData(stream, fftCur, (int)FftFlag);
                if (fftBytes > 0)
                {
                    double blockAWeightedSumSq = 0;
                    double blockWeightGain = 0;
                    double blockSpectralSum = 0;
                    double blockWeightedFreqSum = 0;
                    double blockFlux = 0;
                    double blockSubEnergy = 0;
                    double blockBassEnergy = 0;
                    double blockKickEnergy = 0;
                    double blockTotalEnergy = 0;
                    for (int i = 0; i < FftBins; i++)
                    {
                        float mag = fftCur[i];
                        if (mag < 0f) mag = -mag;

                        double freqHz = i * binStepHz;
                        // Bin frequencies only rise with i, so the loop stops at the first bin
                        // above 16 kHz. At 44.1 kHz that leaves bins 0 to 1485.
                        if (freqHz > TotalBandMaxHz) break;

                        float aw = aWeights[i];
                        // The A-weighting is applied to the magnitude before squaring, i.e.
                        // (mag·aw)².
                        blockAWeightedSumSq += mag * aw * (mag * aw);
                        blockWeightGain += aw;
                        blockSpectralSum    += mag;
                        blockWeightedFreqSum += freqHz * mag;

                        // Band energies work off the raw FFT magnitudes (not A-weighted).
                        double mag_sq = (double)mag * mag;
                        blockTotalEnergy += mag_sq;
                        // The bands overlap: kick 40-120 Hz shares bins with both sub and bass.
                        // The three fractions can therefore add up to more than their true share
                        // of the spectrum.
                        if (freqHz >= SubBandMinHz && freqHz <= SubBandMaxHz)
                            blockSubEnergy += mag_sq;
                        if (freqHz >= BassBandMinHz && freqHz <= BassBandMaxHz)
                            blockBassEnergy += mag_sq;
                        if (freqHz >= KickBandMinHz && freqHz <= KickBandMaxHz)
                            blockKickEnergy += mag_sq;

                        // Flux is the summed positive change from the previous block's spectrum.
                        // The first block has no predecessor, so it adds no flux value and the
                        // series ends up one shorter than the number of FFT blocks.
                        if (hasPrev)
                        {
                            float diff = mag - fftPrev[i];
                            if (diff > 0) blockFlux += diff;
                        }
                    }

                    aWeightedSumSq += blockAWeightedSumSq;
                    aWeightGainSum += blockWeightGain;
                    subEnergy += blockSubEnergy;
                    bassEnergy += blockBassEnergy;
                    kickEnergy += blockKickEnergy;
                    totalEnergy += blockTotalEnergy;

                    // Blocks with an all-zero spectrum have no centroid and are left out of the
                    // mean and variance.
                    if (blockSpectralSum > 0)
                    {
                        double blockCentroid = blockWeightedFreqSum / blockSpectralSum;
                        centroidN++;
                        double delta = blockCentroid - centroidMean;
                        centroidMean += delta / centroidN;
                        double delta2 = blockCentroid - centroidMean;
                        // This is a Welford update: M2 collects the squared deviations, and
                        // variance = M2 / N. It avoids the precision loss of summing squares and
                        // subtracting.
                        centroidM2 += delta * delta2;
                    }

                    if (hasPrev)
                        flux.Add((float)blockFlux);

                    Array.Copy(fftCur, fftPrev, FftBins);
                    hasPrev = true;
                }
            }

            // A window without samples or without a spectrum carries no data.
            if (samples == 0 || centroidN == 0)
                return false;

            float rms = (float)Math.Sqrt(sumSquares / samples);
            double fluxMean = 0;
            if (flux.Count > 0)
            {
                double sum = 0;
                foreach (float f in flux) sum += f;
                fluxMean = sum / flux.Count;
            }
            int onsetCount = CountOnsets(flux);

            features = new PerWindowFeatures(
                Rms: rms,
                Peak: peak,
                AWeightedSumSq: aWeightedSumSq,
                AWeightGainSum: aWeightGainSum,
                SampleCount: samples,
                CentroidMean: centroidMean,
                CentroidSumSq: centroidM2,
                CentroidFrameCount: centroidN,
                FluxMean: fluxMean,
                FluxFrameCount: flux.Count,
                OnsetCount: onsetCount,
                AnalyzedSeconds: windowEnd - windowStart,
                SubEnergy: subEnergy,
                BassEnergy: bassEnergy,
                KickEnergy: kickEnergy,
                TotalEnergy: totalEnergy);
            return true;
        }
        catch
        {
            return false;
        }
        finally
        {
            Bass.BASS_StreamFree(stream);
        }
    }

    /// <summary>
    /// Per-window raw feature counters captured directly off the decoder
    /// loop and combined per song by <see cref="Aggregate"/>.
    /// </summary>
    /// <param name="CentroidSumSq">Running M2 sum of Welford's algorithm over
    /// the per-block centroids; divided by <c>CentroidFrameCount</c> it gives
    /// the centroid variance.</param>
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
        // Length of the analysed window, used for the onsets-per-second rate.
        double AnalyzedSeconds,
        // Raw band energies, summed across windows and divided by the total
        // energy in Aggregate.
        double SubEnergy,
        double BassEnergy,
        double KickEnergy,
        double TotalEnergy);

    /// <summary>
    /// Counts spectral-flux peaks within a window.
    /// </summary>
    /// <remarks>
    /// Mean + 1.5 σ threshold and a local-max test against the two immediate
    /// neighbours. Requires three frames so a neighbour is always available
    /// for comparison.
    /// </remarks>
    private static int CountOnsets(List<float> flux)
    {
        if (flux.Count < 3)
            return 0;

        double sum = 0;
        foreach (float f in flux) sum += f;
        double mean = sum / flux.Count;

        double varSum = 0;
        foreach (float f in flux)
        {
            double d = f - mean;
            varSum += d * d;
        }
        // This is the population sigma, dividing by N.
        double sigma = Math.Sqrt(varSum / flux.Count);

        double threshold = mean + 1.5 * sigma;

        int count = 0;
        for (int i = 1; i < flux.Count - 1; i++)
        {
            float v = flux[i];
            // A frame only needs to be at least as large as its neighbours. Two equal adjacent
            // frames above the threshold therefore both count.
            if (v > threshold && v >= flux[i - 1] && v >= flux[i + 1])
                count++;
        }
        return count;
    }

    /// <summary>
    /// Decodes the whole song once, feeding every full PCM block into the
    /// KeyFinder chromagram and, when <paramref name="needsTemperature"/> is
    /// set, into the accumulator of the analysis window the block starts in.
    /// Returns the collected windows and the detected key; on failure an
    /// empty list and silence.
    /// </summary>
    private (List<PerWindowFeatures> windows, KeyChord key) RunMergedDecode(
        string filename,
        bool needsTemperature)
    {
        int stream = Bass.BASS_StreamCreateFile(
            filename,
            0, 0,
            BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_STREAM_PRESCAN | BASSFlag.BASS_SAMPLE_FLOAT);

        if (stream == 0)
            return (new List<PerWindowFeatures>(), KeyChord.KEYFINDER_KEY_SILENCE);

        try
        {
            long length = Bass.BASS_ChannelGetLength(stream);
            double totalSeconds = Bass.BASS_ChannelBytes2Seconds(stream, length);

            var channelInfo = new BASS_CHANNELINFO();
            Bass.BASS_ChannelGetInfo(stream, channelInfo);
            int sampleRate = channelInfo.freq > 0 ? channelInfo.freq : 44100;
            // When BASS reports no channel count, stereo is assumed for KeyFinder.
            uint channels = (uint)(channelInfo.chans > 0 ? channelInfo.chans : 2);

            // Window boundaries in seconds, in the order of AnalysisStartFractions.
            (double Start, double End)[] windowBounds = needsTemperature
                ? Array.ConvertAll(
                    AnalysisStartFractions,
                    f =>
                    {
                        double start = Math.Max(0.0, totalSeconds * f);
                        double end = Math.Min(totalSeconds, start + AnalysisWindowSeconds);
                        return (start, end);
                    })
                : Array.Empty<(double, double)>();

            var accumulators = new WindowAccumulator[windowBounds.Length];
            for (int i = 0; i < accumulators.Length; i++)
                accumulators[i] = new WindowAccumulator();

            // Buffers and the A-weighting table are prepared before the decode loop.
            float[] pcm = new float[PcmBufferSize];
            // These arrays stay null when no temperature is requested; the ! below is only reached
            // when needsTemperature is set.
            float[]? fftCur = needsTemperature ? new float[FftBins] : null;
            float[]? aWeight = needsTemperature
                ? AWeightingFilter.BuildTable(sampleRate, FftBins)
                : null;
            double binStepHz = sampleRate / (double)FftSize;
            // The KeyFinder audio buffer holds exactly one PCM block.
            using var audioData = new Keyfinder.AudioData();
            audioData.SetFrameRate((uint)sampleRate);
            audioData.SetChannels(channels);
            // The KeyFinder buffer is sized once to one full PCM block. Each full block then
            // overwrites every sample with SetSample.
            audioData.AddToSampleCount((uint)PcmBufferSize);
            using var keyFinder = new Keyfinder.KeyFinder();
            using var workspace = new Keyfinder.Workspace();

            while (true)
            {
                // The position is read before the block is decoded, so a block belongs to the
                // window it starts in.
                long pos = Bass.BASS_ChannelGetPosition(stream);
                double posSeconds = Bass.BASS_ChannelBytes2Seconds(stream, pos);

                int bytes = Bass.BASS_ChannelGetData(stream, pcm, pcm.Length * sizeof(float));
                if (bytes <= 0)
                    break;

                int samplesRead = bytes / sizeof(float);

                // Only full blocks go into the chromagram.
                if (samplesRead == PcmBufferSize)
                {
                    for (int i = 0; i < samplesRead; i++)
                        audioData.SetSample((uint)i, pcm[i]);
                    keyFinder.ProgressiveChromagram(audioData, workspace);
                }

                if (needsTemperature)
                {
                    for (int w = 0; w < windowBounds.Length; w++)
                    {
                        // Window bounds may overlap on short songs. For a 60 s song, 0.80 gives
                        // 48-56 s and 0.90 gives 54-60 s. The break sends each block to the first
                        // matching window only.
                        if (posSeconds < windowBounds[w].Start) continue;
                        if (posSeconds >= windowBounds[w].End) continue;
                        AccumulateBlock(accumulators[w], stream, pcm, samplesRead, fftCur!, aWeight!, binStepHz);
                        break;
                    }
                }
            }

            // FinalChromagram closes the progressive chromagram before the key is read.
            keyFinder.FinalChromagram(workspace);
            KeyChord keyChord = keyFinder.KeyOfChromagram(workspace);

            // Windows that received no blocks are skipped.
            var windowAccumulators = new List<PerWindowFeatures>(accumulators.Length);
            for (int i = 0; i < accumulators.Length; i++)
            {
                // Windows that received no blocks are left out instead of being added as zero
                // entries.
                if (accumulators[i].Samples == 0)
                    continue;

                // AnalyzedSeconds is the planned window length, not the time actually decoded into
                // it.
                double windowSeconds = windowBounds[i].End - windowBounds[i].Start;
                windowAccumulators.Add(accumulators[i].ToFeatures(windowSeconds));
            }

            return (windowAccumulators, keyChord);
        }
        catch (Exception ex)
        {
            _log.Error($"[BPM] Exception in RunMergedDecode for \"{filename}\"", ex);
            return (new List<PerWindowFeatures>(), KeyChord.KEYFINDER_KEY_SILENCE);
        }
        finally
        {
            Bass.BASS_StreamFree(stream);
        }
    }

    /// <summary>
    /// Per-window accumulator used by <see cref="RunMergedDecode"/>, one for
    /// each entry in <see cref="AnalysisStartFractions"/>.
    /// </summary>
    private sealed class WindowAccumulator
    {
        public double SumSquares;
        public float Peak;
        public long Samples;
        public double AWeightedSumSq;
        public double AWeightGainSum;
        public double CentroidMean;
        public double CentroidM2;
        public int CentroidN;
        public readonly List<float> FluxSeries = new(128);
        /// <summary>
        /// Each window keeps its own previous spectrum, so flux never compares blocks from
        /// different windows.
        /// </summary>
        public readonly float[] FftPrev = new float[FftBins];
        public bool HasPrev;
        // Raw band energies accumulated per block in AccumulateBlock:
        //   - Sub   : 20-60 Hz
        //   - Kick  : 40-120 Hz
        //   - Bass  : 60-250 Hz
        public double SubEnergy;
        public double BassEnergy;
        public double KickEnergy;
        public double TotalEnergy;

        /// <summary>
        /// Snapshots this window's running accumulators into a
        /// <see cref="PerWindowFeatures"/>. A window without samples or
        /// without a spectrum yields the default value.
        /// </summary>
        public PerWindowFeatures ToFeatures(double analyzedSeconds)
        {
            // A window without samples or without a centroid yields the default value with zero
            // counts. Aggregate then counts it only toward onsets and seconds, both of which are
            // 0.
            if (Samples == 0 || CentroidN == 0)
                return default;

            float rms = (float)Math.Sqrt(SumSquares / Samples);
            double fluxMean = 0;
            if (FluxSeries.Count > 0)
            {
                double sum = 0;
                foreach (float f in FluxSeries) sum += f;
                fluxMean = sum / FluxSeries.Count;
            }
            int onsetCount = CountOnsets(FluxSeries);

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
                OnsetCount: onsetCount,
                AnalyzedSeconds: analyzedSeconds,
                SubEnergy: SubEnergy,
                BassEnergy: BassEnergy,
                KickEnergy: KickEnergy,
                TotalEnergy: TotalEnergy);
        }
    }

    /// <summary>
    /// Adds one decoded PCM block and its FFT to <paramref name="acc"/>;
    /// the same per-block work as in <see cref="TryAnalyseWindow"/>.
    /// </summary>
    private static void AccumulateBlock(
        WindowAccumulator acc,
        int stream,
        float[] pcm,
        int samplesRead,
        float[] fftCur,
        float[] aWeight,
        double binStepHz)
    {
        for (int i = 0; i < samplesRead; i++)
        {
            float v = pcm[i];
            acc.SumSquares += (double)v * v;
            float a = Math.Abs(v);
            if (a > acc.Peak)
                acc.Peak = a;
        }
        acc.Samples += samplesRead;

        int fftBytes = Bass.BASS_ChannelGetData(stream, fftCur, (int)FftFlag);
        if (fftBytes > 0)
        {
            double blockAWeightedSumSq = 0;
            double blockWeightGain = 0;
            double blockSpectralSum = 0;
            double blockWeightedFreqSum = 0;
            double blockFlux = 0;
            double blockSubEnergy = 0;
            double blockBassEnergy = 0;
            double blockKickEnergy = 0;
            double blockTotalEnergy = 0;
            for (int i = 0; i < FftBins; i++)
            {
                float mag = fftCur[i];
                if (mag < 0f) mag = -mag;

                double freqHz = i * binStepHz;
                if (freqHz > TotalBandMaxHz) break;

                float aw = aWeight[i];
                blockAWeightedSumSq += mag * aw * (mag * aw);
                blockWeightGain += aw;
                blockSpectralSum    += mag;
                blockWeightedFreqSum += freqHz * mag;

                double mag_sq = (double)mag * mag;
                blockTotalEnergy += mag_sq;
                if (freqHz >= SubBandMinHz && freqHz <= SubBandMaxHz)
                    blockSubEnergy += mag_sq;
                if (freqHz >= BassBandMinHz && freqHz <= BassBandMaxHz)
                    blockBassEnergy += mag_sq;
                if (freqHz >= KickBandMinHz && freqHz <= KickBandMaxHz)
                    blockKickEnergy += mag_sq;

                if (acc.HasPrev)
                {
                    float diff = mag - acc.FftPrev[i];
                    if (diff > 0) blockFlux += diff;
                }
            }

            acc.AWeightedSumSq += blockAWeightedSumSq;
            acc.AWeightGainSum += blockWeightGain;
            acc.SubEnergy += blockSubEnergy;
            acc.BassEnergy += blockBassEnergy;
            acc.KickEnergy += blockKickEnergy;
            acc.TotalEnergy += blockTotalEnergy;

            if (blockSpectralSum > 0)
            {
                double blockCentroid = blockWeightedFreqSum / blockSpectralSum;
                acc.CentroidN++;
                double delta = blockCentroid - acc.CentroidMean;
                acc.CentroidMean += delta / acc.CentroidN;
                double delta2 = blockCentroid - acc.CentroidMean;
                acc.CentroidM2 += delta * delta2;
            }

            if (acc.HasPrev)
                acc.FluxSeries.Add((float)blockFlux);

            Array.Copy(fftCur, acc.FftPrev, FftBins);
            acc.HasPrev = true;
        }
    }

    private static AudioFeatures Aggregate(IReadOnlyList<PerWindowFeatures> windows, float bpm)
    {
        double totalAWeightedSumSq = 0;
        double totalWeightGain = 0;
        double totalFluxMean = 0;
        int fluxWindows = 0;
        double centroidWeightedSum = 0;
        double centroidSumSq = 0;
        int centroidFrames = 0;
        int totalOnsets = 0;
        double analyzedSeconds = 0;
        double maxRatio = 0;
        int maxRatioWindows = 0;
        double totalSubEnergy = 0;
        double totalBassEnergy = 0;
        double totalKickEnergy = 0;
        double totalBandEnergy = 0;

        foreach (var w in windows)
        {
            totalAWeightedSumSq += w.AWeightedSumSq;
            totalWeightGain += w.AWeightGainSum;
            // Only windows that produced flux values enter the flux average.
            if (w.FluxFrameCount > 0)
            {
                totalFluxMean += w.FluxMean;
                fluxWindows++;
            }
            if (w.CentroidFrameCount > 0)
            {
                // The centroid is an unweighted mean of the window means; every window weighs the
                // same, whatever its block count.
                centroidWeightedSum += w.CentroidMean;
                // M2 / N gives each window's own variance. These are averaged below, so the spread
                // between window means is not included.
                centroidSumSq += w.CentroidSumSq / w.CentroidFrameCount;
                centroidFrames++;
            }
            totalOnsets += w.OnsetCount;
            analyzedSeconds += w.AnalyzedSeconds;
            // Windows at or below Epsilon RMS are left out of the crest ratio to avoid dividing by
            // near zero.
            if (w.Rms > Epsilon)
            {
                maxRatio += w.Peak / w.Rms;
                maxRatioWindows++;
            }
            totalSubEnergy += w.SubEnergy;
            totalBassEnergy += w.BassEnergy;
            totalKickEnergy += w.KickEnergy;
            totalBandEnergy += w.TotalEnergy;
        }

        // Loudness in dB(A): A-weighted spectral energy normalised by the
        // summed weights.
        float loudness;
        if (totalAWeightedSumSq > 0 && totalWeightGain > 0)
        {
            double rms = Math.Sqrt(totalAWeightedSumSq / totalWeightGain);
            // Clamp away log10(0).
            const double logLowCap = 1e-9;
            // For example, an rms of 0.1 gives -20 dB. The 1e-9 floor caps the minimum at -180 dB.
            loudness = (float)(20 * Math.Log10(Math.Max(rms, logLowCap)));
        }
        else
        {
            // No energy in any window.
            loudness = -90;
        }

        float centroid = centroidFrames > 0 ? (float)(centroidWeightedSum / centroidFrames) : 0;
        double centroidVariance = centroidFrames > 0 ? Math.Max(0, centroidSumSq / centroidFrames) : 0;
        float centroidSigma = centroidFrames > 0 ? (float)Math.Sqrt(centroidVariance) : 0;

        float fluxMeanOut = fluxWindows > 0 ? (float)(totalFluxMean / fluxWindows) : 0;
        // Onsets are counted per second of planned window length. For example, 24 onsets across 6
        // windows of 8 s is 24 / 48 = 0.5 per second.
        float onsets = analyzedSeconds > 0 ? (float)(totalOnsets / analyzedSeconds) : 0;
        // The crest ratio is the mean peak/RMS of the qualifying windows. For example, peak 0.9
        // and RMS 0.3 gives 3.
        float crestRatio = maxRatioWindows > 0 ? (float)(maxRatio / maxRatioWindows) : 0;
        // Each band fraction is its raw energy over the total up to 16 kHz, summed across all
        // windows first. Loud windows therefore weigh more than quiet ones.
        float subSum = totalBandEnergy > 0 ? (float)(totalSubEnergy / totalBandEnergy) : 0;
        float bassSum = totalBandEnergy > 0 ? (float)(totalBassEnergy / totalBandEnergy) : 0;
        float kickSum = totalBandEnergy > 0 ? (float)(totalKickEnergy / totalBandEnergy) : 0;

        return new AudioFeatures(
            LoudnessDb: loudness,
            Centroid: centroid,
            CentroidStd: centroidSigma,
            Flux: fluxMeanOut,
            OnsetsPerSecond: onsets,
            Bpm: bpm,
            CrestFactor: crestRatio,
            SubRatio: subSum,
            BassRatio: bassSum,
            KickRatio: kickSum);
    }

    private void LoadPlugins()
    {
        foreach (BassPlugin plugin in Plugins)
        {
            var path = Path.Combine(DllPath, plugin.FileName);
            // A plugin that fails to load keeps handle 0. FreePlugins still passes that handle to
            // BASS_PluginFree.
            plugin.Handle = Bass.BASS_PluginLoad(path);
        }
    }
    private static void FreePlugins()
    {
        foreach (BassPlugin plugin in Plugins)
        {
            Bass.BASS_PluginFree(plugin.Handle);
        }
    }
}
