/*
 * Draws the time ruler used under waveform and spectrogram views, and supplies small colour and
 * FFT helpers. Init picks the tick and label colours for the light or dark theme and sets the
 * bitmap font, so it has to run before DrawTicks or DrawLabels use them. CreateInitialBitmap makes
 * a Bgra32 bitmap BOTTOM_MARGIN pixels taller than the drawing area and asks TickSpacing for a
 * step. It then calls DrawTicks for marks along the top and bottom edges and DrawLabels for MM:SS
 * text in the margin below. The remaining methods are independent lookups and conversions that
 * share no state.
 */
using Helium.App.Helpers.BitmapEx;
using Helium.App.Models;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Helium.App.Classes.BassHelpers; 

public static class NewWaveformHelpers
{
    /// <summary>
    /// Used only for light-theme labels, which go through WPF text rendering; the dark theme uses
    /// the bitmap font held in _fontFace.
    /// </summary>
    private static readonly Typeface _nativeTypeface = new("Segoe UI");
    private const int TICK_HEIGHT = 8;
    private const int HALF_TICK_HEIGHT = 6;
    /// <summary>
    /// Both marker colours keep the default Color value until Init assigns them.
    /// </summary>
    private static Color _halfMinuteMarkerColor;
    private static Color _minuteMarkerColor;
    private static PortableFontDesc _fontFace;
    public const byte ALPHA_HOVER = 255;
    public const byte ALPHA_PLAYED = 255;
    public const byte ALPHA_FUTURE = 255;
    /// <summary>
    /// Brightness control points as (position, factor) pairs in ascending position order;
    /// GetGlobalBrightness interpolates linearly between neighbours, peaking at 1.06 in the middle
    /// and falling to 0.6 at both ends.
    /// </summary>
    private static readonly (double t, double b)[] _gradient =
    [
         (0.0, 0.6),
         (0.3, 0.8),
         (0.5, 1.06),
         (0.7, 0.8),
         (1.0, 0.6)
    ];
    public static void Init()
    {
        _fontFace = new PortableFontDesc("Arial", 12, false, false, true);

        // Mini-ticks
        if (HeliumGlobal.Instance.UseLightTheme)
        {
            // The light theme uses opaque dark greys, with the minute marker darker than the
            // half-minute marker.
            _halfMinuteMarkerColor = Color.FromArgb(255, 68, 68, 68);
            _minuteMarkerColor = Color.FromArgb(255, 26, 26, 26);
        }
        else
        {
            // The dark theme uses the same near-white for both markers, with the minute marker
            // more opaque (alpha 192 against 128).
            _halfMinuteMarkerColor = Color.FromArgb(128, 241, 241, 241);
            _minuteMarkerColor = Color.FromArgb(192, 241, 241, 241);
        }
    }
    public const int BOTTOM_MARGIN = 20;

    public static void DrawTicks(
        int totalSec,
        int stepSec,
        double width,
        int height,
        WriteableBitmap wb)
    {
        // stepSec must be positive for the loop to advance. Each step maps sec linearly onto [0,
        // width-1], so for a 180 s song at width 901, sec 60 lands at x = 300.
        for (var sec = 0; sec <= totalSec; sec += stepSec)
        {
            var x = (int)Math.Round(
                sec / (double)totalSec * (width - 1));
            if (x < 0 || x >= width) continue;

            var isMinute = sec % 60 == 0;
            var isHalf = sec % 30 == 0 && !isMinute;
            // Only whole and half minutes get marks, and sec 0 counts as a minute. With a 20 s
            // step, marks appear at 0, 60, 120 and so on, because 30 and 90 are never visited.
            if (!isMinute && !isHalf) continue;
            var color = isMinute ? _minuteMarkerColor : _halfMinuteMarkerColor;
            // Minute marks are 8 px tall and half-minute marks 6 px, drawn as 1 px wide columns
            // from the top edge down and from height up.
            var tickHeight = isMinute ? TICK_HEIGHT : HALF_TICK_HEIGHT;
            // Top ticks
            wb.FillRectangle(x, 0, x + 1, tickHeight, color);

            // Bottom ticks
                wb.FillRectangle(
                    x, height - tickHeight, x + 1, height, color);
        }
    }

    public static void DrawLabels(int textY, WriteableBitmap wb, int totalSec, int stepSec, double width, Color bgColor)
    {
        bool lightTheme = HeliumGlobal.Instance.UseLightTheme;
        for (var sec = 0; sec <= totalSec; sec += stepSec)
        {
            // Labels skip 0 s but, unlike DrawTicks, every other step gets one, not only whole and
            // half minutes.
            if (sec == 0)
                continue;
            var x = (int)Math.Round(
                sec / (double)totalSec * (width - 1));
            if (x < 0 || x >= width) continue;

            var label = GetTimeLabel(sec);
            // Centres the text assuming about 6 px per character: "01:30" has 5 characters, so it
            // starts 15 px left of the tick.
            var labelX = x - label.Length * 6 / 2;

            // The light theme renders through WPF FormattedText at size 11; the dark theme draws
            // with the bitmap font set in Init and passes bgColor to it.
            if (lightTheme)
            {
                wb.DrawStringNative(label, labelX, textY, 11, _minuteMarkerColor, _nativeTypeface);
            }
            else
            {
                LetterGlyphTool.DrawStringX(wb, labelX, textY,
                    _minuteMarkerColor, _fontFace, label, 0, bgColor);
            }
        }
    }

    public static string GetTimeLabel(int t)
    {
        // Format as MM:SS
        var minutes = t / 60;
        var seconds = t % 60;
        // D2 pads each part to two digits, so 125 gives "02:05". Minutes are not folded into
        // hours, so 6000 gives "100:00".
        return $"{minutes:D2}:{seconds:D2}";
    }

    public static int TickSpacing(double songLengthSeconds, double width)
    {
        // s is seconds of audio per pixel, and a larger s gives a wider step. A 240 s song on 1200
        // px gives s = 0.2 and a 10 s step. Below 1 s per pixel the table tops out at 60; from
        // there the step is the rounded s times 120, so s = 1.4 gives 120 and s = 2.6 gives 360.
        var s = songLengthSeconds / width;
        var common = Math.Round(s);
        return s switch
        {
            <= .015 => 1,
            <= .02 => 2,
            <= .1 => 5,
            <= .2 => 10,
            <= .3 => 20,
            < .5 => 30,
            >= .5 and < 1 => 60,
            _ => (int)(common * 2 * 60)
        };
    }

    public static Color HsvToRgb(double h, double s, double v)
    {
        // h is in degrees and s, v in [0, 1]. i picks one of six 60-degree sectors (h = 360 wraps
        // to sector 0) and f is the position inside it. For h = 90 and s = v = 1 this gives sector
        // 1, f = 0.5 and RGB (127, 255, 0), because the byte casts truncate.
        var i = (int)(h / 60) % 6;
        var f = h / 60 - Math.Floor(h / 60);
        var p = v * (1 - s);
        var q = v * (1 - f * s);
        var t = v * (1 - (1 - f) * s);
        double r = 0, g = 0, b = 0;
        switch (i)
        {
            case 0:
                r = v;
                g = t;
                b = p;
                break;
            case 1:
                r = q;
                g = v;
                b = p;
                break;
            case 2:
                r = p;
                g = v;
                b = t;
                break;
            case 3:
                r = p;
                g = q;
                b = v;
                break;
            case 4:
                r = t;
                g = p;
                b = v;
                break;
            case 5:
                r = v;
                g = p;
                b = q;
                break;
        }

        return Color.FromArgb(
            255,
            (byte)(r * 255),
            (byte)(g * 255),
            (byte)(b * 255));
    }

    public static int FftEnum(int fftSize)
    {
        // Maps an FFT size to the matching BASS_ChannelGetData flag; any other size gets the
        // 2048-point flag.
        return fftSize switch
        {
            1024 => unchecked((int)0x80000002),  // BASS_DATA_FFT1024
            2048 => unchecked((int)0x80000003),  // BASS_DATA_FFT2048
            4096 => unchecked((int)0x80000004),  // BASS_DATA_FFT4096
            8192 => unchecked((int)0x80000005),  // BASS_DATA_FFT8192
            16384 => unchecked((int)0x80000006),  // BASS_DATA_FFT16384
            _ => unchecked((int)0x80000003)            // fallback BASS_DATA_FFT2048
        };
    }

    public static double GetGlobalBrightness(double t)
    {
        // Clamp between 0 and 1
        t = Math.Clamp(t, 0.0, 1.0);
        // Neighbouring control points are tested in order, and the first segment containing t is
        // interpolated linearly. For example, t = 0.4 lies between (0.3, 0.8) and (0.5, 1.06),
        // local = 0.5, giving 0.93.
        for (var i = 0; i < _gradient.Length - 1; i++)
        {
            var (t1, b1) = _gradient[i];
            var (t2, b2) = _gradient[i + 1];
            if (t >= t1 && t <= t2)
            {
                var local = (t - t1) / (t2 - t1);
                return b1 + (b2 - b1) * local;
            }
        }

        return _gradient.Last().b;
    }

    public static Color UpdateBaseColor(NewWaveFormColors colorMode, Color defaultColor)
    {
        // FrequencyColored keeps the caller's defaultColor. Every other mode returns a fixed
        // opaque colour, and unknown values fall back to the same RGB as Pink.
        return colorMode switch
        {
            NewWaveFormColors.FrequencyColored => defaultColor,
            NewWaveFormColors.Blue => Color.FromRgb(60, 124, 204),
            NewWaveFormColors.DarkBlue => Color.FromRgb(0, 63, 92),
            NewWaveFormColors.Purple => Color.FromRgb(88, 80, 141),
            NewWaveFormColors.Pink => Color.FromRgb(188, 80, 144),
            NewWaveFormColors.Apricot => Color.FromRgb(255, 99, 97),
            NewWaveFormColors.Orange => Color.FromRgb(255, 166, 0),
            NewWaveFormColors.Cyan => Color.FromRgb(133, 213, 202),
            NewWaveFormColors.Lime => Color.FromRgb(197, 234, 153),
            NewWaveFormColors.LemonCurd => Color.FromRgb(252, 253, 191),
            NewWaveFormColors.Bright => Color.FromRgb(225, 225, 225),
            _ => Color.FromRgb(188, 80, 144)
        };
    }

    public static WriteableBitmap CreateInitialBitmap(int width, int height, double songLengthSeconds, Color bgColor)
    {
        // The bitmap is BOTTOM_MARGIN (20) px taller than height. Ticks stay inside the top height
        // rows, and labels start 2 px below them, in the margin.
        var bitmapHeight = height + BOTTOM_MARGIN;
        // 4. Draw tick‑marks onto the bitmap
        var tickSpacing = TickSpacing(songLengthSeconds, width);
        var totalSec = (int)Math.Floor(songLengthSeconds);
        var drawBitmap = new WriteableBitmap((int)width, bitmapHeight, 96, 96, PixelFormats.Bgra32, null);
        DrawTicks(totalSec, tickSpacing, width, height, drawBitmap);
        DrawLabels(height + 2, drawBitmap, totalSec, tickSpacing, width, bgColor);
        return drawBitmap;
    }
}
