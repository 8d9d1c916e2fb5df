/*
 * Builds the spectrogram palette in two parts held in shared static lists. CreateColors picks stop
 * colors for the scheme in HeliumGlobal.Instance.SpectogramColorScheme, refills the ColorBend
 * index table, and replaces FftColors with the result of InterpolateColors. InterpolateColors
 * first makes INITIAL_GRAD colors that fade up from black towards the first stop color. It then
 * draws a GDI+ gradient through all the stops into a one-pixel-high bitmap and reads each pixel
 * back. FftColors is empty until CreateColors has run.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.Json;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Dal.Interfaces;
using Color = System.Drawing.Color;

namespace Helium.App.Classes;

public static class FftColorHelper
{
    /// <summary>
    /// Readonly and cleared in place by CreateColors, so a reference taken through ColorBend sees
    /// each rebuilt table.
    /// </summary>
    private static readonly List<int> _colorBend = [];
    /// <summary>
    /// Reassigned by CreateColors, so a caller holding an earlier FftColors reference keeps the old
    /// palette.
    /// </summary>
    private static List<Color> _fftColors = [];
    /// <summary>
    /// Width in pixels of the gradient bitmap, and so the number of interpolated colors added after
    /// the lead-in.
    /// </summary>
    public const int NUM_COLORS = 5120;
    /// <summary>
    /// Number of lead-in colors that ramp from black to the first stop color.
    /// </summary>
    public const int INITIAL_GRAD = 64;

    public static List<int> ColorBend => _colorBend;
    public static List<Color> FftColors => _fftColors;

    /// <summary>
    /// Interpolates colors to provide a rainbow of colors for FFT-Colors and Spectogram
    /// </summary>
    private static List<Color> InterpolateColors(List<Color> stopColors, int count)
    {
        // Spreads the stops evenly over 0..1; five stops give keys 0, 0.25, 0.5, 0.75 and 1.
        // Sorted keys meet the GDI+ rule that blend positions ascend from 0 to 1.
        var dic = new SortedDictionary<float, Color>();
        for (var i = 0; i < stopColors.Count; i++)
        {
            dic.Add(1f * i / (stopColors.Count - 1), stopColors[i]);
        }

        var ret = new List<Color>();

        double r = 0;
        double g = 0;
        double blue = 0;

        var startColor = stopColors[0];

        var fR = startColor.R;
        var fG = startColor.G;
        var fB = startColor.B;

        // Each component grows by a 64th per step. For a first stop R of 130 the delta is 2.03125,
        // so the last lead-in R is (byte)(63 * 2.03125) = 127, just below the stop the gradient
        // starts with.
        var deltaR = fR / (double)(INITIAL_GRAD);
        var deltaG = fG / (double)(INITIAL_GRAD);
        var deltaB = fB / (double)(INITIAL_GRAD);

        for (var i = 0; i < INITIAL_GRAD; i++)
        {
            ret.Add(Color.FromArgb((byte)r, (byte)g, (byte)blue));
            r += deltaR;
            g += deltaG;
            blue += deltaB;
        }

        // Serves only as a surface to sample the rendered gradient from; it is disposed when the
        // method returns.
        using var bmp = new Bitmap(count, 1);
        using var graphics = Graphics.FromImage(bmp);

        var rect = new Rectangle(Point.Empty, bmp.Size);
        // The Empty end colors are placeholders that InterpolationColors overrides; angle 0 runs
        // the gradient left to right.
        using var brush = new LinearGradientBrush(rect, Color.Empty, Color.Empty, 0f);
        var blend = new ColorBlend
        {
            Positions = new float[dic.Count]
        };

        for (var i = 0; i < dic.Count; i++)
        {
            // Uses the same sorted order as dic.Values below, so each position lines up with its
            // color.
            blend.Positions[i] = dic.ElementAt(i).Key;
        }

        blend.Colors = dic.Values.ToArray();

        brush.InterpolationColors = blend;
        graphics.FillRectangle(brush, rect);

        //add all colors defined in bitmap
        for (var x = 0; x < count; x++)
        {
            // The result holds INITIAL_GRAD + count entries; for NUM_COLORS that is 64 + 5120 =
            // 5184.
            ret.Add(bmp.GetPixel(x, 0));
        }

        return ret;
    }

    public static void CreateColors()
    {
        var colors = new List<Color>();
        colors.Clear();

        // Most schemes give five stops; AttackPlan, BurningMan and StarWarriors give seven. If no
        // branch matches, the list stays empty.
        if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.Warm)
        {
            colors.Add(Color.FromArgb(130, 0, 126)); //1st=color
            colors.Add(Color.FromArgb(239, 32, 41)); //2nd-color
            colors.Add(Color.FromArgb(253, 113, 56));
            colors.Add(Color.FromArgb(252, 225, 144));
            colors.Add(Color.FromArgb(255, 255, 248));
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.WarmGrey)
        {
            colors.Add(Color.FromArgb(40, 59, 109));
            colors.Add(Color.FromArgb(107, 67, 44));
            colors.Add(Color.FromArgb(253, 113, 56));
            colors.Add(Color.FromArgb(252, 225, 144));
            colors.Add(Color.FromArgb(255, 255, 248));
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.Cool)
        {
            colors.Add(Color.FromArgb(3, 92, 6));
            colors.Add(Color.FromArgb(32, 239, 229));
            colors.Add(Color.FromArgb(56, 195, 253));
            colors.Add(Color.FromArgb(144, 171, 252));
            colors.Add(Color.FromArgb(248, 248, 255));
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.ForestDream)
        {
            colors.Add(Color.RoyalBlue);
            colors.Add(Color.LightGreen);
            colors.Add(Color.Yellow);
            colors.Add(Color.Orange);
            colors.Add(Color.Red);
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.RuddyRhubarb)
        {
            colors.Add(Color.FromArgb(0, 60, 130));
            colors.Add(Color.FromArgb(127, 32, 239));
            colors.Add(Color.FromArgb(211, 56, 253));
            colors.Add(Color.FromArgb(252, 144, 225));
            colors.Add(Color.FromArgb(255, 248, 251));
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.MoonlightInvestor)
        {
            colors.Add(Color.FromArgb(124, 25, 135));
            colors.Add(Color.FromArgb(108, 98, 246));
            colors.Add(Color.FromArgb(0, 181, 186));
            colors.Add(Color.FromArgb(70, 217, 88));
            colors.Add(Color.FromArgb(206, 232, 88));
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.AttackPlan)
        {
            colors.Add(Color.FromArgb(2, 2, 102));
            colors.Add(Color.FromArgb(58, 43, 255));
            colors.Add(Color.FromArgb(135, 129, 255));
            colors.Add(Color.FromArgb(224, 223, 255));
            colors.Add(Color.FromArgb(254, 191, 193));
            colors.Add(Color.FromArgb(252, 103, 108));
            colors.Add(Color.FromArgb(252, 24, 39));
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.BurningMan)
        {
            colors.Add(Color.FromArgb(82, 0, 32));
            colors.Add(Color.FromArgb(190, 0, 6));
            colors.Add(Color.FromArgb(252, 25, 7));
            colors.Add(Color.FromArgb(253, 134, 8));
            colors.Add(Color.FromArgb(255, 255, 11));
            colors.Add(Color.FromArgb(255, 255, 193));
            colors.Add(Color.FromArgb(255, 255, 255));
        }
        else if (HeliumGlobal.Instance.SpectogramColorScheme == SpectogramColorScheme.StarWarriors)
        {
            colors.Add(Color.FromArgb(22, 28, 68));
            colors.Add(Color.FromArgb(39, 50, 119));
            colors.Add(Color.FromArgb(61, 78, 186));
            colors.Add(Color.FromArgb(98, 112, 204));
            colors.Add(Color.FromArgb(121, 133, 212));
            colors.Add(Color.FromArgb(181, 188, 231));
            colors.Add(Color.FromArgb(230, 233, 249));
        }

        // Cleared first so that repeated calls rebuild the table instead of appending to it.
        ColorBend.Clear();

        // The step starts at 20.5 and shrinks by 0.07 per entry until it is held at 1. The first
        // values are 0, 20, 40 and 61, and from about entry 279 (value near 3000) they rise by 1.
        // After the wrap below, the values cycle through 5120..5183, so each is below 5184.
        double color_rate = 20.5; //values for color - calculation
        double start_color = 0;

        for (var i = 0; i < (NUM_COLORS + INITIAL_GRAD); i++)
        {
            ColorBend.Add((int)(start_color));
            start_color += color_rate;
            // Once the index reaches NUM_COLORS + 64 it is pulled back to 5120, keeping the value
            // within the NUM_COLORS + 64 palette entries.
            if (start_color >= NUM_COLORS + INITIAL_GRAD)
            {
                start_color = NUM_COLORS;
            }

            color_rate -= 0.07;
            if (color_rate < 1)
            {
                color_rate = 1;
            }
        }

        // Runs after the table is built; it produces the 5184 colors that the ColorBend values
        // stay inside.
        _fftColors = InterpolateColors(colors, NUM_COLORS);
    }
}
