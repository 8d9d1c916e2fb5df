/*
 * Builds the background bitmap of a waveform display: a time axis with minute and half-minute tick
 * marks at the top and bottom of the wave area, and time labels in a strip below it.
 * CreateInitialBitmap picks a tick step from the seconds per pixel through TickSpacing, then
 * DrawTicks and DrawLabels walk the same mapping from seconds to x. Init must run before any
 * drawing, because it sets the marker colours and the font that both drawing methods read. The
 * rest are colour helpers (HSV conversion, a preset base colour per mode, a brightness curve) and
 * a mapping from FFT size to a BASS data flag.
 */
using Helium.App.Classes.Base;
using Helium.App.Helpers;
using Helium.App.Helpers.BitmapEx;
using Helium.App.Models;
using Helium.App.Models.Types;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;

public static class NewWaveformHelpers
{
    /// <summary>
    /// Tick lengths in pixels: 8 for a full minute and 6 for a half minute.
    /// </summary>
    private const int TICK_HEIGHT = 8;
    private const int HALF_TICK_HEIGHT = 6;
    private static Color _halfMinuteMarkerColor;
    private static Color _minuteMarkerColor;

    private static readonly Typeface _nativeTypeface = new("Segoe UI");
    private static PortableFontDesc _fontFace = null!;

    public const byte ALPHA_HOVER = 0xFF;
    public const byte ALPHA_PLAYED = 0xFF;
    public const byte ALPHA_FUTURE = 0xFF;
    public const int BOTTOM_MARGIN = 20;

    public static void Init()
    {
        _fontFace = new("Arial", 12, false, false, true);

        if (HeliumGlobal.Instance.UseLightTheme)
        {
            _halfMinuteMarkerColor = Color.FromArgb(255, 68, 68, 68);
            _minuteMarkerColor = Color.FromArgb(255, 26, 26, 26);
        }
        else
        {
            _halfMinuteMarkerColor = Color.FromArgb(128, 241, 241, 241);
            _minuteMarkerColor = Color.FromArgb(192, 241, 241, 241);
        }
    }

    /// <summary>
    /// Pairs of position (0..1) and brightness factor, read by GetGlobalBrightness as a piecewise
    /// linear curve that rises from 0.6 at the edges to 1.06 in the middle.
    /// </summary>
    private static readonly (double T, double B)[] _gradient =
    [
        (0.0, 0.6),
    (0.3, 0.8),
    (0.5, 1.06),
    (0.7, 0.8),
    (1.0, 0.6)
    ];

    /// <summary>
    /// Visits every stepSec seconds, but only multiples of 30 get a mark, so the step decides which
    /// marks appear: with a step of 20 the visited seconds are 0, 20, 40, 60…, so only minutes are
    /// marked and half minutes never are.
    /// </summary>
    public static void DrawTicks(int totalSec, int stepSec, double width, int height, WriteableBitmap wb)
    {
        for (var sec = 0; sec <= totalSec; sec += stepSec)
        {
            // Maps 0..totalSec onto 0..width-1; for example, with totalSec 240 and width 801,
            // second 60 gives 60/240*800 = 200.
            var x = (int)Math.Round((double)sec / totalSec * (width - 1));
            if (x < 0 || x >= width) continue;

            var isMinute = sec % 60 == 0;
            var isHalf = sec % 30 == 0 && !isMinute;

            if (isMinute || isHalf)
            {
                var color = isMinute ? _minuteMarkerColor : _halfMinuteMarkerColor;
                var len = isMinute ? TICK_HEIGHT : HALF_TICK_HEIGHT;
                // Each mark is one pixel wide and is drawn twice: from the top edge down, and up
                // from the bottom of the wave area at height, above the label margin.
                wb.FillRectangle(x, 0, x + 1, len, color);
                wb.FillRectangle(x, height - len, x + 1, height, color);
            }
        }
    }

    /// <summary>
    /// Draws one label per tick step, skipping second 0, roughly centred on the tick's x. The light
    /// theme renders through WPF text; the dark theme uses the glyph tool with the given background
    /// colour.
    /// </summary>
    public static void DrawLabels(int textY, WriteableBitmap wb, int totalSec, int stepSec, double width,
        Color bgColor)
    {
        var inLightMode = HeliumGlobal.Instance.UseLightTheme;
        for (var sec = 0; sec <= totalSec; sec += stepSec)
        {
            if (sec == 0) continue;


            var x = (int)Math.Round((double)sec / totalSec * (width - 1));
            if (x < 0 || x >= width) continue;

            var text = GetTimeLabel(sec);

            // For example, "03:00" has 5 characters, so textX = x - 15.
            var textX = x - text.Length * 6 / 2; // rough width per char
            if (inLightMode)
                wb.DrawStringNative(text, textX, textY, 11, _minuteMarkerColor, _nativeTypeface);
            else
                LetterGlyphTool.DrawStringX(wb, textX, textY, _minuteMarkerColor, _fontFace, text, 0, bgColor);
        }
    }

    /// <summary>
    /// Minutes are not carried into hours, so 3725 seconds gives "62:05", and values of 100 minutes
    /// or more get three digits.
    /// </summary>
    public static string GetTimeLabel(int t)
    {
        var m = t / 60;
        var s = t % 60;
        return $"{m:D2}:{s:D2}"; // always 2-digit minutes + 2-digit seconds (zero-padded)
    }

    /// <summary>
    /// Chooses the tick step from the seconds per pixel. For example, 240 s over 800 px gives 0.3,
    /// so the step is 20 s. From 1 s/px upwards the step is the rounded ratio times two minutes:
    /// 1.4 gives 120 and 2.6 gives 360. Math.Round rounds halves to even, so 2.5 gives 2, which is
    /// 240.
    /// </summary>
    public static int TickSpacing(double songLengthSeconds, double width)
    {
        double secPerPixel = songLengthSeconds / width;
        var compactFactor = Math.Round(secPerPixel);

        // Determine appropriate tick spacing
        var seconds = 1;

        // This branch gives the same result as the default of 1.
        if (secPerPixel <= .015)
        {
            seconds = 1;
        }
        else if (secPerPixel <= .02)
        {
            seconds = 2;
        }
        else if (secPerPixel <= 0.1)
        {
            seconds = 5;
        }
        else if (secPerPixel <= .2)
        {
            seconds = 10;
        }
        else if (secPerPixel <= .3)
        {
            seconds = 20;
        }
        else if (secPerPixel < .5)
        {
            seconds = 30;
        }
        else if (secPerPixel >= .5 && secPerPixel < 1)
        {
            seconds = 60;
        }
        else
        {
            seconds = (int)(compactFactor * 2 * 60);
        }

        return seconds;
    }


    /// <summary>
    /// Expects h in degrees and s and v in 0..1. hi selects the 60-degree sector and f is the
    /// position within it. For example, h=90, s=1, v=1 gives hi 1 and f 0.5, so r=0.5, g=1, b=0,
    /// which the byte casts truncate to (127, 255, 0).
    /// </summary>
    public static Color HsvToRgb(double h, double s, double v)
    {
        int hi = (int)(h / 60) % 6;
        var f = h / 60 - Math.Floor(h / 60);

        var p = v * (1 - s);
        var q = v * (1 - f * s);
        var t = v * (1 - (1 - f) * s);

        double r = 0, g = 0, b = 0;
        switch (hi)
        {
            case 0:
                r = v; g = t; b = p;
                break;
            case 1:
                r = q; g = v; b = p;
                break;
            case 2:
                r = p; g = v; b = t;
                break;
            case 3:
                r = p; g = q; b = v;
                break;
            case 4:
                r = t; g = p; b = v;
                break;
            case 5:
                r = v; g = p; b = q;
                break;
        }

        return Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
    }


    /// <summary>
    /// Any size not listed falls back to the 2048-point FFT flag.
    /// </summary>
    public static int FftEnum(int fftSize)
    {
        return fftSize switch
        {
            1024 => (int)BASSData.BASS_DATA_FFT1024,
            2048 => (int)BASSData.BASS_DATA_FFT2048,
            4096 => (int)BASSData.BASS_DATA_FFT4096,
            8192 => (int)BASSData.BASS_DATA_FFT8192,
            16384 => (int)BASSData.BASS_DATA_FFT16384,
            _ => (int)BASSData.BASS_DATA_FFT2048
        };
    }

    /// <summary>
    /// Clamps t, finds the gradient segment that contains it and interpolates linearly. For
    /// example, t=0.4 lies between (0.3, 0.8) and (0.5, 1.06), so u=0.5 and the result is 0.93. If
    /// no segment matches, the last brightness, 0.6, is returned.
    /// </summary>
    public static double GetGlobalBrightness(double t)
    {
        t = Math.Clamp(t, 0, 1);

        for (var i = 0; i < _gradient.Length - 1; i++)
        {
            var (t1, b1) = _gradient[i];
            var (t2, b2) = _gradient[i + 1];

            if (t >= t1 && t <= t2)
            {
                var u = (t - t1) / (t2 - t1);
                return b1 + (b2 - b1) * u;
            }
        }

        return _gradient.Last().B;
    }


    /// <summary>
    /// FrequencyColored keeps the caller's colour, and any mode not listed gets the same colour as
    /// Pink.
    /// </summary>
    public static Color UpdateBaseColor(NewWaveFormColors colorMode, Color defaultColor)
    {
        return colorMode switch
        {
            NewWaveFormColors.FrequencyColored => defaultColor,
            NewWaveFormColors.Blue => Color.FromRgb(0x3C, 0x7C, 0xCC),
            NewWaveFormColors.DarkBlue => Color.FromRgb(0x00, 0x3F, 0x5C),
            NewWaveFormColors.Purple => Color.FromRgb(0x58, 0x50, 0x8D),
            NewWaveFormColors.Pink => Color.FromRgb(0xBC, 0x50, 0x90),
            NewWaveFormColors.Apricot => Color.FromRgb(0xFF, 0x63, 0x61),
            NewWaveFormColors.Orange => Color.FromRgb(0xFF, 0xA6, 0x00),
            NewWaveFormColors.Cyan => Color.FromRgb(0x85, 0xD5, 0xCA),
            NewWaveFormColors.Lime => Color.FromRgb(0xC5, 0xEA, 0x99),
            NewWaveFormColors.LemonCurd => Color.FromRgb(0xFC, 0xFD, 0xBF),
            NewWaveFormColors.Bright => Color.FromRgb(0xE1, 0xE1, 0xE1),
            _ => Color.FromRgb(0xBC, 0x50, 0x90)
        };
    }

    /// <summary>
    /// The bitmap is BOTTOM_MARGIN pixels taller than the wave area so the labels, drawn at
    /// height+2, fit below it. The song length is floored to whole seconds before the ticks are
    /// placed.
    /// </summary>
    public static WriteableBitmap CreateInitialBitmap(int width, int height, double songLengthSeconds, Color bgColor)
    {
        var totalHeight = height + BOTTOM_MARGIN;

        var tickSpacing = TickSpacing(songLengthSeconds, width);
        var seconds = (int)Math.Floor(songLengthSeconds);

        var wb = new WriteableBitmap(width, totalHeight, 96, 96, PixelFormats.Bgra32, null);
        DrawTicks(seconds, tickSpacing, width, height, wb);

        DrawLabels(height + 2, wb, seconds, tickSpacing, width, bgColor);

        return wb;
    }
}
