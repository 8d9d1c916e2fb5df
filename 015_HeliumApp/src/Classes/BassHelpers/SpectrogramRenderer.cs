/*
 * Turns audio into a spectrogram in two stages. PrecomputeAsync decodes the file with BASS and
 * stores one FFT magnitude column per pixel, and DrawSpectrogramColumns paints any range of those
 * columns into a WriteableBitmap through a palette lookup. The static constructor builds the
 * colour table from the saved palette setting, the _bend warp table and the tick background
 * colour, and UpdatePalette swaps the table later. PrecomputeAsync reports each tenth of the width
 * as it finishes, so a caller can draw columns with the running peak and later redraw with
 * finalPass once the full peak is known.
 */
using Helium.App.Models;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;



public static class SpectrogramRenderer
{
    /// <summary>
    /// 5120 entries; the palette and _bend both get 2 * INITIAL_GRAD more, 5248 in all, so any
    /// index below the palette length is also valid in _bend.
    /// </summary>
    private const int NUM_COLORS = 256 * 20;    // total colors in those lookup tables
    public static SpectrogramPalette ActivePalette { get; set; } = SpectrogramPalette.Fire;
    private static Color[] _palette;

    // Warp curve for "precomputed sweet‑spot" look:
    // hits max at ~mid point
    private const int INITIAL_GRAD = 64;
    private static readonly int[] _bend;    // bending table, one entry per palette color
    private static Color TickBgColor { get; set; }

    public static bool IsInitiated { get; private set; }

    static SpectrogramRenderer()
    {
        UpdatePalette((SpectrogramPalette)HeliumGlobal.Instance.NewSpectrogramColor);
        var bLen = NUM_COLORS + INITIAL_GRAD * 2;
        _bend = new int[bLen];
        var ratio = 20.5;
        double x = 0;

        // x advances by ratio, which starts at 20.5 and shrinks by 0.07 per entry down to 1, so
        // early entries jump far into the palette: _bend[1] = 20 and _bend[2] = 40. Low normalised
        // levels therefore land on much brighter colours than a linear map would give. Once x
        // passes the table length it is pulled back to NUM_COLORS, keeping the tail near the top
        // of the palette.
        for (var i = 0; i < bLen; i++)
        {
            _bend[i] = (int)x;
            x += ratio;
            if (x > bLen)
                x = NUM_COLORS;
            ratio = Math.Max(1, ratio - 0.07);
        }

        // The active theme's tick background is used when present. Otherwise it is light grey for
        // the light theme and black for the dark one. It reaches DrawLabels as the glyph
        // background.
        TickBgColor = HeliumGlobal.Instance.ActiveTheme?.TickBgColor
                      ?? (HeliumGlobal.Instance.UseLightTheme
                          ? Color.FromRgb(225, 225, 225)
                          : Colors.Black);
    }

    public static void UpdatePalette(SpectrogramPalette newPalette)
    {
        ActivePalette = newPalette;
        // The table size matches _bend's length, so the two lookups in DrawSpectrogramColumns line
        // up.
        _palette = BuildPalette(SpectrogramPalettes.GetPalette(newPalette), NUM_COLORS + 2 * INITIAL_GRAD);
    }

    private static Color[] BuildPalette((double pos, Color color)[] stops, int size)
    {
        var palette = new Color[size];
        for (var i = 0; i < size; i++)
        {
            var t = i / (double)(size - 1);
            // find two surrounding stops
            var idx = Array.FindLastIndex(stops, s => s.pos <= t);
            idx = Math.Clamp(idx, 0, stops.Length - 2);

            var (p0, c0) = stops[idx];
            var (p1, c1) = stops[idx + 1];
            // local [0,1]
            var lt = (t - p0) / (p1 - p0);
            palette[i] = Color.FromRgb(
                (byte)(c0.R + (c1.R - c0.R) * lt),
                (byte)(c0.G + (c1.G - c0.G) * lt),
                (byte)(c0.B + (c1.B - c0.B) * lt)
            );
        }

        return palette;
    }

    /// <summary>
    /// Clear WriteableBitmap and add existing ticks
    /// </summary>
    public static WriteableBitmap CreateInitialBitmap(int width, int height, double songLengthSeconds)
    {
        // Builds the same ruler as NewWaveformHelpers.CreateInitialBitmap, but the labels use this
        // renderer's TickBgColor.
        var bitmapHeight = height + NewWaveformHelpers.BOTTOM_MARGIN;
        // 4. Draw tick‑marks onto the bitmap
        var tickSpacing = NewWaveformHelpers.TickSpacing(songLengthSeconds, width);
        var totalSec = (int)Math.Floor(songLengthSeconds);
        var drawBitmap = new WriteableBitmap((int)width, bitmapHeight, 96, 96, PixelFormats.Bgra32, null);
        NewWaveformHelpers.DrawTicks(totalSec, tickSpacing, width, height, drawBitmap);
        NewWaveformHelpers.DrawLabels(height + 2, drawBitmap, totalSec, tickSpacing, width, TickBgColor);
        return drawBitmap;
    }

    public static async Task<SpectrogramData> PrecomputeAsync(
        string filePath,
        int pixelWidth,
        int pixelHeight,
        int fftSize,
        double spectrogramScale,
        double startSecs,
        double lengthSecs,
        Action<SpectrogramData, int>? onReadySegment = null,
        Action<SpectrogramData, int, int>? onReadyRange = null,
        CancellationToken ct = default)
    {
        // A decode-only float stream: its data is pulled with BASS_ChannelGetData rather than
        // played. A zero handle means BASS failed, and the exception carries BASS's error code.
        int ch = Bass.BASS_StreamCreateFile(filePath, 0, 0, BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_DECODE);
        if (ch == 0)
            throw new Exception($"BASS error {Bass.BASS_ErrorGetCode()}");

        try
        {
            // total byte‑duration of the track
            var totalBytes = Bass.BASS_ChannelGetLength(ch);
            var totalSeconds = Bass.BASS_ChannelBytes2Seconds(ch, totalBytes);

            // Clamp param
            startSecs = Math.Clamp(startSecs, 0, totalSeconds);

            // After startSecs is clamped into the track, a non-positive or over-long length means
            // reading to the end of the track.
            if (lengthSecs <= 0 || lengthSecs > totalSeconds - startSecs)
                lengthSecs = totalSeconds - startSecs;

            // 3) Compute byte‐boundaries
            var startBytes = Bass.BASS_ChannelSeconds2Bytes(ch, startSecs);
            var endBytes = Bass.BASS_ChannelSeconds2Bytes(ch, startSecs + lengthSecs);
            var segmentBytes = Math.Max(0, endBytes - startBytes);


            // Param. spektrogramu
            var halfBins = fftSize / 2;
            var data = new SpectrogramData
            {
                Width = pixelWidth,
                Height = pixelHeight,
                BinCount = halfBins,
                Spectrogram = new float[pixelWidth][],
                FftPeak = 1,
                RunningPeak = 1,
                IsComplete = false
            };

            var fft = new float[fftSize];

            var boundaries = new int[11];
            // Splits the width into ten segments for the progress callbacks; for pixelWidth 1000
            // the boundaries are 0, 100, …, 1000.
            for (var i = 0; i <= 10; i++)
                boundaries[i] = (int)Math.Round(i * pixelWidth / 10.0);

            // The FFT loop runs on a thread-pool thread, so both callbacks are invoked there and
            // not on the UI thread. Cancellation throws OperationCanceledException out of this
            // method.
            await Task.Run(() =>
            {
                var nextSeg = 1;
                for (var x = 0; x < pixelWidth; x++)
                {
                    ct.ThrowIfCancellationRequested();

                    // --- Compute absolute position for this column ---
                    var colPos = startBytes + (long)(x * ((double)segmentBytes / pixelWidth));

                    // Each column seeks to its evenly spaced byte position and reads one FFT, of
                    // which the first fftSize / 2 magnitudes are kept.
                    Bass.BASS_ChannelSetPosition(ch, colPos);
                    Bass.BASS_ChannelGetData(ch, fft, NewWaveformHelpers.FftEnum(fftSize));

                    // Make a copy to store & track column peak
                    var bins = new float[halfBins];
                    Array.Copy(fft, bins, halfBins);
                    data.Spectrogram[x] = bins;

                    for (var k = 0; k < halfBins; k++)
                    {
                        // RunningPeak uses the same square-root-and-scale mapping as
                        // DrawSpectrogramColumns, so row levels and the peak can be compared.
                        var vis = (int)(Math.Sqrt(bins[k]) *
                                  spectrogramScale * 65535);
                        if (vis > data.RunningPeak) data.RunningPeak = vis;
                    }

                    // After the last column of a segment, onReadyRange gets the segment's start
                    // and width and onReadySegment its number from 1 to 10. With width 1000, x =
                    // 99 yields (0, 100) and segment 1.
                    if (x + 1 == boundaries[nextSeg])
                    {
                        onReadyRange?.Invoke(data,
                            boundaries[nextSeg - 1],
                            boundaries[nextSeg] - boundaries[nextSeg - 1]);
                        onReadySegment?.Invoke(data, nextSeg);
                        nextSeg++;
                        if (nextSeg > 10) break;
                    }
                }
            }, ct);

            // The final running peak becomes the full-track normaliser that finalPass draws use.
            data.FftPeak = data.RunningPeak;
            data.IsComplete = true;

            return data;
        }
        finally
        {
            // The stream is freed and IsInitiated is set even when the work is cancelled or fails.
            Bass.BASS_StreamFree(ch);
            IsInitiated = true;
        }
    }

    /// <summary>
    /// Renders only the columns in [startX, startX+count) into target.
    /// </summary>
    public static unsafe void DrawSpectrogramColumns(
        WriteableBitmap target,
        SpectrogramData data,
        int startX,
        int count,
        double spectrogramScale,
        bool finalPass = false)
    {
        if (target is null || data is null)
            return;
        // Null inputs or a range that starts outside the data draw nothing; a range running past
        // the end is shortened.
        if (startX < 0 || count <= 0 || startX >= data.Width)
            return;


        if (startX + count > data.Width)
            count = data.Width - startX;

        var H = data.Height;
        var bins = data.BinCount;
        var binsPerPixel = (double)bins / H;

        var paletteLen = _palette.Length;
        // Progressive draws normalise against the peak seen so far, so early columns can look
        // brighter than after a finalPass redraw with FftPeak.
        var fftPeak = finalPass ? data.FftPeak : Math.Max(1, data.RunningPeak);

        // BackBuffer is written only between Lock and Unlock; the finally block unlocks the bitmap
        // even if a write throws.
        target.Lock();
        try
        {
            var baseAddr = (byte*)target.BackBuffer;
            var stride = target.BackBufferStride;

            for (var x = startX; x < startX + count; x++)
            {
                var columnBins = data.Spectrogram[x];
                // Columns not yet computed are skipped and keep their current pixels.
                if (columnBins == null) continue;

                // Draw each FFT bin into its Y-pixel
                for (var y = 0; y < H; y++)
                {
                    // frequency-bin range for this row
                    var loBin = (int)(y * binsPerPixel) + 1;
                    // Each row covers binsPerPixel bins and bin 0 is never used. With 1024 bins
                    // and H = 256, row 0 takes bins 1 to 4 and row 1 takes bins 5 to 8. The
                    // strongest bin in the range sets the row's level.
                    var hiBin = (int)((y + 1) * binsPerPixel);
                    loBin = Math.Clamp(loBin, 1, bins - 1);
                    hiBin = Math.Clamp(hiBin, 1, bins - 1);

                    // Find the max raw FFT value in [loBin..hiBin]
                    var level = 0;
                    for (var k = loBin; k <= hiBin; k++)
                    {
                        var vis = (int)(Math.Sqrt(columnBins[k]) * spectrogramScale * 65535);
                        if (vis > level)
                            level = vis;
                    }

                    // map raw → [0.0 .. 1.0]
                    var norm = Math.Min(1.0, level / (double)fftPeak);

                    // palette-index 0 … _palette.Length-1
                    var raw = (int)(norm * (paletteLen - 1));
                    raw = Math.Clamp(raw, 0, paletteLen - 1);

                    // raw is passed through _bend to get the final palette index, and the clamp
                    // bounds the warped value.
                    var idx = _bend[raw];
                    idx = Math.Clamp(idx, 0, paletteLen - 1);

                    // Palette colours come from Color.FromRgb, so every written pixel is fully
                    // opaque. Rows are flipped, so y = 0, the lowest frequencies, lands at the
                    // bottom of the H-row area.
                    var col = _palette[idx];
                    // 1) compute flipped row index
                    var row = H - 1 - y;

                    // 2) get pointer to that row
                    var rowPtr = baseAddr + row * stride;

                    // 3) byte‑offset within row for pixel x
                    var pixOffset = x * 4;
                    var pix = rowPtr + pixOffset;

                    // ** Pixel format is BGRA32 **: 
                    // [0] = B, [1] = G, [2] = R, [3] = A
                    pix[0] = col.B;
                    pix[1] = col.G;
                    pix[2] = col.R;
                    pix[3] = col.A;
                }
            }

            // Let WPF know only that tiny region changed
            target.AddDirtyRect(new Int32Rect(startX, 0, count, H));
        }
        finally
        {
            target.Unlock();
        }
    }
}
