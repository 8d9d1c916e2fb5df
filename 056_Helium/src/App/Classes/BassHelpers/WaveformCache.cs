/*
 * Turns an audio file, or a slice of it, into a fixed 4000-point summary and paints it into a WPF
 * bitmap. PrecomputeAsync opens a BASS decode stream. For each point it seeks and reads a block of
 * float samples to get per-channel min/max, then reads an FFT to get a colour hue, and it reports
 * progress in ten segments through optional callbacks. DrawSegmentColumns later reads that
 * WaveformData and interpolates between points to fill any range of pixel columns of a
 * WriteableBitmap with faded vertical bars. The only shared state is the fade table and the
 * IsInitiated flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using System.Windows.Media;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// Result of PrecomputeAsync. Extrema holds Channels arrays of DataPoints min/max pairs, and Hues
/// holds one hue in degrees per point, reduced modulo 360. TotalDurationSeconds is the clamped
/// slice length, not the file length.
/// </summary>
public class WaveformData
{
    // Min/Max pairs for each channel: Extrema[channelIndex][dataPointIndex]
    public (float Min, float Max)[][] Extrema; 
    // Hue for each data point (Frequency color)
    public double[] Hues; 
    public int Channels;
    public int DataPoints;
    public double TotalDurationSeconds;
}

public static class WaveformRenderer
{
    // Tuning Constants
    private const double SATURATION = 0.80;
    private const double VALUE = 1.0;
    /// <summary>
    /// Number of rows at each end of a column that fade in; also the size of _fadeAlpha.
    /// </summary>
    private const int FADE_HEIGHT = 8;
    
    // Default resolution for the raw data
    private const int DEFAULT_DATA_RESOLUTION = 4000;

    // Precomputed linear fade
    private static readonly double[] _fadeAlpha;

    /// <summary>
    /// Fills _fadeAlpha with (i+1)/FADE_HEIGHT, so with 8 rows the alphas run 0.125, 0.25 … 1.0 and
    /// the edge row is never fully transparent.
    /// </summary>
    static WaveformRenderer()
    {
        _fadeAlpha = new double[FADE_HEIGHT];
        for (int i = 0; i < FADE_HEIGHT; i++)
        {
            double x = (i + 1) / (double)FADE_HEIGHT; 
            _fadeAlpha[i] = x; 
        }
    }

    /// <summary>
    /// Becomes true once a PrecomputeAsync call that created its stream has ended, whether by
    /// return, cancellation or exception; it is never reset.
    /// </summary>
    public static bool IsInitiated { get; private set; }

    /// <summary>
    /// Pre-calculates the Min/Max amplitudes and Hue for a range of the file.
    /// </summary>
    /// <param name="filePath">The audio file path</param>
    /// <param name="pixelWidth">Target width (used for calculation scaling)</param>
    /// <param name="pixelHeight">Target height</param>
    /// <param name="fftSize">FFT size</param>
    /// <param name="startSecs">Start time (0 for full song)</param>
    /// <param name="lengthSecs">Duration (0 for full song)</param>
    /// <param name="ct">Cancellation token</param>
    public static async Task<WaveformData> PrecomputeAsync(
        string filePath, 
        int pixelWidth, 
        int pixelHeight, 
        int fftSize, 
        double startSecs,
        double lengthSecs,
        Action<WaveformData, int>? onReadySegment = null,
        Action<WaveformData, int, int>? onReadyRange = null,
        CancellationToken ct = default)
    {
        // Force a consistent resolution.
        int dataResolution = DEFAULT_DATA_RESOLUTION;

        // Decode-only float stream: it is read with ChannelGetData rather than played, and each
        // sample is a 4-byte float, which the divisions by 4 below rely on.
        int ch = Bass.BASS_StreamCreateFile(filePath, 0, 0, 
            BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_DECODE);

        if (ch == 0)
        {
            ServiceLocator.Instance.Log.Warning($"BASS could not open file {filePath}, error {Bass.BASS_ErrorGetCode()}");
            // Callers must handle a null result; no callbacks are raised in this case.
            return null;
        }

        try
        {
            // Determine OFFSET and LENGTH
            long totalFileBytes = Bass.BASS_ChannelGetLength(ch);
            double totalFileSeconds = Bass.BASS_ChannelBytes2Seconds(ch, totalFileBytes);
            
            // Clamp Start
            startSecs = Math.Clamp(startSecs, 0, totalFileSeconds);
            
            // Clamp Length
            if (lengthSecs <= 0 || lengthSecs > (totalFileSeconds - startSecs))
            {
                // A zero or negative length, or one running past the end, means "to the end of the
                // file". Example: a 200 s file with startSecs 150 and lengthSecs 80 gets
                // lengthSecs 50.
                lengthSecs = totalFileSeconds - startSecs;
            }

            long startBytes = Bass.BASS_ChannelSeconds2Bytes(ch, startSecs);
            long endBytes = Bass.BASS_ChannelSeconds2Bytes(ch, startSecs + lengthSecs);
            long segmentBytes = Math.Max(0, endBytes - startBytes);

            long totalFrames = segmentBytes / 4;
            // Samples read per data point, counted over all interleaved channels, and at least 1.
            // Example: a 100 s stereo 44.1 kHz slice is 35,280,000 bytes, which is 8,820,000
            // samples, so 2205 samples per point.
            int spp = Math.Max(1, (int)(totalFrames / dataResolution));

            var info = new BASS_CHANNELINFO();
            Bass.BASS_ChannelGetInfo(ch, info);
            int channels = info.chans;

            // Prepare Buffers
            var data = new WaveformData
            {
                Channels = channels,
                DataPoints = dataResolution,
                TotalDurationSeconds = lengthSecs, // Store the length of the slice
                Extrema = new (float, float)[channels][],
                Hues = new double[dataResolution]
            };

            for (int c = 0; c < channels; c++)
                data.Extrema[c] = new (float, float)[dataResolution];

            // Buffers for reading
            float[] buf = new float[spp];
            float[] fft = new float[fftSize];
            int hBins = fftSize / 2;
            // Only the first hBins entries of fft are used after each read with the flag FftEnum
            // returns for fftSize.
            int fftEnum = NewWaveformHelpers.FftEnum(fftSize);

            // Which segment (1-10) will be reported next?
            int segmentWidth = dataResolution / 10;
            // Segments are numbered 1 to 10 and each spans segmentWidth points; segment 10 also
            // takes any remainder.
            int nextSegmentToReport = 1;

            // Run the heavy loop on a background thread to prevent UI freeze
            await Task.Run(() =>
            {
                for (int i = 0; i < dataResolution; i++)
                {
                    ct.ThrowIfCancellationRequested();

                    // Calculate position relative to the start offset
                    long frameOffset = startBytes + (long)(i * ((double)segmentBytes / dataResolution));
                    // Each point seeks to its own byte offset, spread evenly over the slice,
                    // instead of reading on from where the previous read stopped.
                    Bass.BASS_ChannelSetPosition(ch, frameOffset);

                    // Read Waveform Data
                    int n = Bass.BASS_ChannelGetData(ch, buf, spp * 4);
                    // Converts bytes to float samples; a failed or end-of-stream read gives 0
                    // samples.
                    int actualSamples = n > 0 ? n / 4 : 0;

                    // Min/Max Extraction
                    for (int c = 0; c < channels; c++)
                    {
                        // Starts inverted so the first sample replaces both. With no samples for a
                        // channel the pair stays (1, -1), which DrawSegmentColumns turns into a
                        // single row at the bottom of its lane.
                        float mn = 1f, mx = -1f;
                        // Samples are interleaved, so channel c sits at indexes c, c+channels,
                        // c+2*channels and so on.
                        for (int j = c; j < actualSamples; j += channels)
                        {
                            float s = buf[j];
                            if (s < mn) mn = s;
                            if (s > mx) mx = s;
                        }
                        data.Extrema[c][i] = (mn, mx);
                    }

                    // Spectrum / Hue Extraction
                    // Re-set position for FFT
                    Bass.BASS_ChannelSetPosition(ch, frameOffset);
                    // Seeks back to the same offset because the waveform read advanced the stream,
                    // so the FFT covers the start of the same block.
                    Bass.BASS_ChannelGetData(ch, fft, fftEnum);
                    
                    double total = 0, cent = 0;
                    for (int b = 0; b < hBins; b++)
                    {
                        float m = fft[b];
                        total += m;
                        cent += m * b;
                    }
                    
                    // Hue comes from the spectral centroid: the magnitude-weighted mean bin,
                    // scaled to 0..1 by the last bin index, square-rooted, times 360, shifted by
                    // the global WaveformHue and wrapped. Example: hBins 512 with the centroid at
                    // bin 128 gives 128/511 ≈ 0.25, sqrt ≈ 0.50, about 180° before the shift.
                    // Silence gives total 0, so the hue is just the shift.
                    double hue = (total > 0 ? cent / total : 0) / (hBins - 1);
                    hue = Math.Sqrt(hue) * 360;
                    hue += HeliumGlobal.Instance.WaveformHue;
                    hue %= 360;
                    data.Hues[i] = hue;
                    
                    // Reports every segment whose last point, endDp - 1, is now done; segment 1
                    // ends at point 399, so it fires when i reaches 399.
                    while (nextSegmentToReport <= 10)
                    {
                        int seg = nextSegmentToReport;
                        int startDp = (seg - 1) * segmentWidth;
                        int endDp = (seg == 10) ? dataResolution : seg * segmentWidth;

                        if (i < endDp - 1) break;

                        try
                        {
                            // Callback exceptions are swallowed so a listener cannot stop the
                            // computation. Callbacks run on the background thread and receive the
                            // partly filled data.
                            onReadySegment?.Invoke(data, seg);
                        }
                        catch { }
                        
                        int pixelStart = (int)((double)startDp * pixelWidth / dataResolution);
                        // Maps the segment's point range to pixels at pixelWidth. For 1000 px,
                        // segment 1 (points 0–400) becomes x 0 with width 100.
                        int pixelEnd = (int)((double)endDp * pixelWidth / dataResolution);
                        int segW = pixelEnd - pixelStart;

                        try
                        {
                            onReadyRange?.Invoke(data, pixelStart, segW);
                        }
                        catch { }

                        nextSegmentToReport++;
                    }
                }
            }, ct);

            // Cancellation surfaces as an OperationCanceledException from the await, not as a null
            // return.
            return data;
        }
        finally
        {
            // Frees the stream on every exit after creation, including cancellation and
            // exceptions.
            Bass.BASS_StreamFree(ch);
            IsInitiated = true;
        }
    }

    /// <summary>
    /// Draws columns into an existing WriteableBitmap using cached data.
    /// </summary>
    public static unsafe void DrawSegmentColumns(
        WriteableBitmap target,
        WaveformData data,
        int startX,
        int count,
        double positionRatio,
        double songLengthSeconds,
        NewWaveFormColors colorMode,
        double? hoverRatio = null,
        bool separateChannels = false,
        bool isRendering = false)
    {
        if (target == null || data == null)
            return;

        int w = target.PixelWidth;
        // The waveform lanes share this height; the bottom 20 rows are never written here.
        int h = target.PixelHeight - 20; // Reserve space for rings
        
        if (startX < 0 || count <= 0 || startX >= w) return;
        // Clips the column range to the bitmap; a start outside it draws nothing.
        if (startX + count > w) count = w - startX;

        // Without separateChannels only channel 0 is drawn, and it uses the full height.
        int numChannelsToDraw = separateChannels && data.Channels > 1 ? data.Channels : 1;
        int segmentHeight = h / numChannelsToDraw;

        // Lock must be taken on the bitmap's owning thread and paired with Unlock below before WPF
        // shows the changes.
        target.Lock();
        var backBuffer = target.BackBuffer;
        int stride = target.BackBufferStride;

        for (int c = 0; c < numChannelsToDraw; c++)
        {
            int segmentTopOffset = c * segmentHeight;
            
            for (int x = startX; x < startX + count; x++)
            {
                // Map Screen X to Data Array Index (Interpolate)
                double exactIdx = (double)x * (data.DataPoints - 1) / (w - 1);
                // Maps pixel x proportionally onto the points, so x 0 is point 0 and the last
                // pixel is the last point. Example: w 1000 and 4000 points put x 500 at 2001.5, so
                // points 2001 and 2002 are blended at t 0.5.
                int idx0 = (int)Math.Floor(exactIdx);
                int idx1 = Math.Min(idx0 + 1, data.DataPoints - 1);
                double t = exactIdx - idx0;

                // Interpolate Amplitude
                (float mn0, float mx0) = data.Extrema[c][idx0];
                (float mn1, float mx1) = data.Extrema[c][idx1];
                float minVal = (float)((1 - t) * mn0 + t * mn1);
                float maxVal = (float)((1 - t) * mx0 + t * mx1);

                // Interpolate Hue
                double h0 = data.Hues[idx0];
                double h1 = data.Hues[idx1];
                double hue = (1 - t) * h0 + t * h1;

                // Calculate Y coords
                int yMin = (int)((1.0f - (maxVal + 1f) / 2f) * segmentHeight);
                // Amplitude +1 maps to row 0 and -1 to segmentHeight. Example: with segmentHeight
                // 100, a max of 0.5 gives yMin 25 and a min of -0.5 gives yMax 75.
                int yMax = (int)((1.0f - (minVal + 1f) / 2f) * segmentHeight);
                
                yMin = Math.Clamp(yMin, 0, segmentHeight - 1);
                yMax = Math.Clamp(yMax, 0, segmentHeight - 1);
                
                // Fix to make sure at least 2 px are visible at all times.
                if (yMax - yMin < 2)
                {
                    // Near the bottom this extension is capped, so a bar there can stay shorter.
                    yMax = Math.Min(segmentHeight - 1, yMin + 2);
                }

                // Determine Base Color
                var baseColor = NewWaveformHelpers.HsvToRgb(hue, SATURATION, VALUE);
                // The HSV colour is then adjusted for the colour mode; isRendering overrides both
                // with dark grey.
                baseColor = NewWaveformHelpers.UpdateBaseColor(colorMode, baseColor);
                
                if (isRendering)
                    baseColor = Color.FromArgb(255, 32, 32, 32);

                // Draw Column with Fade
                for (int y = yMin; y <= yMax; y++)
                {
                    int distTop = y - yMin;
                    int distBot = yMax - y;
                    // Counts from the nearer end, checking the top first. Rows within FADE_HEIGHT
                    // of an end use _fadeAlpha and the others are opaque, so a bar shorter than
                    // FADE_HEIGHT fades from the top only.
                    int fadeIdx = distTop < FADE_HEIGHT ? distTop : (distBot < FADE_HEIGHT ? distBot : -1);
                    
                    double baseOp = fadeIdx >= 0 ? _fadeAlpha[fadeIdx] : 1.0;

                    byte finalAlpha = (byte)(255 * baseOp);

                    uint val;
                    // Apply Global Brightness Curve if not in MonochromeRed mode
                    if (colorMode != NewWaveFormColors.MonochromeRed)
                    {
                        // Brightness is looked up from y / (h - 1), where y is the row inside the
                        // current lane.
                        double brightness = NewWaveformHelpers.GetGlobalBrightness((double)y / (h - 1));
                        
                        byte rB = (byte)Math.Min(255, baseColor.R * brightness);
                        byte gB = (byte)Math.Min(255, baseColor.G * brightness);
                        byte bB = (byte)Math.Min(255, baseColor.B * brightness);
                        
                        // Packs the pixel as A<<24 | R<<16 | G<<8 | B in one 32-bit value.
                        val = (uint)(finalAlpha << 24 | rB << 16 | gB << 8 | bB);
                    }
                    else
                    {
                        val = (uint)(finalAlpha << 24 | baseColor.R << 16 | baseColor.G << 8 | baseColor.B);
                    }
                    
                    // Row address is the lane offset plus y rows of stride bytes, then 4 bytes per
                    // pixel, assuming a 32-bit-per-pixel bitmap.
                    int* pixel = (int*)((byte*)backBuffer + (segmentTopOffset + y) * stride + x * 4);
                    *pixel = (int)val;
                }
            }
        }

        // Marks only the redrawn columns, over the full drawing height.
        target.AddDirtyRect(new Int32Rect(startX, 0, count, h));
        target.Unlock();
    }
}
