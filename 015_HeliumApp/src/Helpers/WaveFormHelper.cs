/*
 * Draws a track's audio waveform, joiner and splitter waveforms, and a spectrogram into
 * WriteableBitmap images shown by WPF Image controls, with time-marker grids and time labels on
 * top. GenerateGradients fills three static colour lists from the WaveFormColor setting. The draw
 * methods index those lists by horizontal percentage, so it must run before any draw that reads
 * them; an empty list throws on the first lookup. Waveform draws walk the shared WaveBuffer with a
 * fixed step per pixel column and pass each column to a per-visualization helper, which returns
 * the previous endpoints for antialiased joins. PerformDrawSpectogram caches its rendered
 * spectrogram in a static byte array, so later calls can redraw only the playhead and hover
 * overlays.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers.BitmapEx;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers
{
    /// <summary>
    /// All state is static and shared by every caller, so the gradient lists and the spectrogram
    /// cache reflect whichever call wrote them last.
    /// </summary>
    public static class WaveFormHelper
    {
        /// <summary>
        /// Colours for the played part of a waveform, and for the selection in joiner and splitter
        /// views. Indexed by x/width*100, which gives 0 to 99.
        /// </summary>
        private static readonly List<Color> _waveFormGradient = new List<Color>();
        /// <summary>
        /// Joiner colours built from the untinted theme start and end colours with lightness
        /// lowered by 0.4. They fill columns outside the selection.
        /// </summary>
        private static readonly List<Color> _waveFormGradientJoin = new List<Color>();
        /// <summary>
        /// Dimmed colours used, while the mouse hovers, for the columns between the playhead and
        /// the pointer.
        /// </summary>
        private static readonly List<Color> _waveFormGradientDim = new List<Color>();
        /// <summary>
        /// Pixel bytes of the last full spectrogram render. They are reused by calls that pass
        /// updateAll = false, and the field is null until the first full render.
        /// </summary>
        private static byte[] _bufferArray;

        /// <summary>
        /// diff rotates the start hue by 2.5 degrees per unit, so diff 4 adds 10 degrees. The lists
        /// are cleared before refilling, so repeated calls do not make them grow.
        /// </summary>
        public static void GenerateGradients(int diff = 0, bool force = false)
        {
            // When the setting is true and force is passed, the call returns and leaves the
            // current lists as they are.
            if (HeliumGlobal.Instance.AvoidChangeWaveFormColorToBpm == true && force)
            {
                return;
            }
            _waveFormGradient.Clear();
            _waveFormGradientJoin.Clear();
            _waveFormGradientDim.Clear();
            var (colStart, colEnd) = GetWaveFormStartEndColor();

            Color dimColor;
            Color dimColor2;

            // diff only tints the Auto (gradient) palette; the fixed colours ignore it.
            if (HeliumGlobal.Instance.WaveFormColor != WaveFormColors.Auto)
            {
                diff = 0;
            }

            // Hue shift example: H 300 with diff 30 gives 300 + 75 = 375, and % 360 brings it to
            // 15, which truncates to int 15.
            var hslcolStart = ColorHelpers.RgbToHsl(new Rgb(colStart.R, colStart.G, colStart.B));
            double nh = (hslcolStart.H + diff*2.5)%360;
            hslcolStart.H = (int) nh;
            Rgb dr = ColorHelpers.HslToRgb(hslcolStart);
            colStart = Color.FromRgb(dr.R, dr.G, dr.B);

            // dimColor is the shifted start colour with lightness lowered by 0.2. It becomes the
            // first stop of the dim gradient.
            hslcolStart.L -= 0.2f;
                dr = ColorHelpers.HslToRgb(hslcolStart);
                 dimColor = Color.FromRgb(dr.R, dr.G, dr.B);
            hslcolStart.L -= 0.3f;
                dr = ColorHelpers.HslToRgb(hslcolStart);
                        Color.FromRgb(dr.R, dr.G, dr.B);

            var hsldimColorCenter = ColorHelpers.RgbToHsl(new Rgb(colStart.R, colStart.G, colStart.B));
            // l1 keeps the shifted start colour's lightness, so the end colour built below gets
            // the same lightness.
            float l1 = hsldimColorCenter.L;
            hsldimColorCenter.L -= 0.4f;
            dr = ColorHelpers.HslToRgb(hsldimColorCenter);
                        Color.FromRgb(dr.R, dr.G, dr.B);
            // The end colour is given lightness l1 and its hue is turned 80 degrees. In Auto and
            // in the fixed palettes alike, the main gradient therefore runs between two different
            // hues.
            var hsldimColor2Center = ColorHelpers.RgbToHsl(new Rgb(colEnd.R, colStart.G, colStart.B));
            hsldimColor2Center.L = l1;
            int oh = hsldimColor2Center.H;
            hsldimColor2Center.H += 80;
            dr = ColorHelpers.HslToRgb(hsldimColor2Center);
            colEnd = Color.FromRgb(dr.R, dr.G, dr.B);
                // dimColor2 is that rotated end colour with lightness lowered by 0.4. The dim
                // gradient runs from start −0.2 to end −0.4.
                hsldimColor2Center.L -= 0.4f;
                dr = ColorHelpers.HslToRgb(hsldimColor2Center);
                dimColor2 = Color.FromRgb(dr.R, dr.G, dr.B);
                hsldimColor2Center.H = oh;
                hsldimColor2Center.L -= 0.4f;
                dr = ColorHelpers.HslToRgb(hsldimColor2Center);
                Color.FromRgb(dr.R, dr.G, dr.B);

            // The draw code reads indices up to 99, so the step count passed here must stay at
            // least 100.
            foreach (Color gradient in GeneralAppHelpers.GetGradients(colStart, colEnd, 100))
            {
                _waveFormGradient.Add(gradient);
            }
            foreach (Color gradient in GeneralAppHelpers.GetGradients(dimColor, dimColor2, 100))
            {
                _waveFormGradientDim.Add(gradient);
            }
            (colStart, colEnd) = GetWaveFormStartEndColor();

            // The join gradient's ends are the raw start and end colours, each with lightness
            // lowered by 0.4.
            var hslcolMid = ColorHelpers.RgbToHsl(new Rgb(colStart.R, colStart.G, colStart.B));
            hslcolMid.L -= 0.4f;
                dr = ColorHelpers.HslToRgb(hslcolMid);
            Color midColorStart = Color.FromRgb(dr.R, dr.G, dr.B);

            var hslcolMid2 = ColorHelpers.RgbToHsl(new Rgb(colEnd.R, colEnd.G, colEnd.B));
            hslcolMid2.L -= 0.4f;
            dr = ColorHelpers.HslToRgb(hslcolMid2);
            Color midColorEnd = Color.FromRgb(dr.R, dr.G, dr.B);
            foreach (Color gradient in GeneralAppHelpers.GetGradients(midColorStart, midColorEnd, 100))
            {
                _waveFormGradientJoin.Add(gradient);
            }
        }

        /// <summary>
        /// The fixed palettes return the same colour twice, giving a flat gradient. Only Auto (the
        /// theme's gradient) reads app resources, and FindResource throws if a key is absent.
        /// </summary>
        private static (Color, Color) GetWaveFormStartEndColor()
        {
            Color colStart;
            Color colEnd;

            // Any enum value without its own case falls back to the Pink values.
            switch (HeliumGlobal.Instance.WaveFormColor)
            {
                case WaveFormColors.Auto:
                    // The resource must hold a Color, not a Brush, or the unboxing cast throws.
                    colStart = (Color)System.Windows.Application.Current.FindResource("WaveFormStart");
                    colEnd = (Color)System.Windows.Application.Current.FindResource("WaveFormEnd");
                    break;
                case WaveFormColors.DarkBlue:
                    colStart = Color.FromArgb(255, 0, 63, 92);
                    colEnd = colStart;
                    break;
                case WaveFormColors.Purple:
                    colStart = Color.FromArgb(255, 88, 80, 141);
                    colEnd = colStart;
                    break;
                case WaveFormColors.Pink:
                    colStart = Color.FromArgb(255, 188, 80, 144);
                    colEnd = colStart;
                    break;
                case WaveFormColors.Apricot:
                    colStart = Color.FromArgb(255, 255, 99, 97);
                    colEnd = colStart;
                    break;
                case WaveFormColors.Orange:
                    colStart = Color.FromArgb(255, 255, 166, 000);
                    colEnd = colStart;
                    break;
                case WaveFormColors.Cyan:
                    colStart = Color.FromArgb(255, 133, 213, 202);
                    colEnd = colStart;
                    break;
                case WaveFormColors.Lime:
                    colStart = Color.FromArgb(255, 197, 234, 153);
                    colEnd = colStart;
                    break;
                case WaveFormColors.LemonCurd:
                    colStart = Color.FromArgb(255, 252, 253, 191);
                    colEnd = colStart;
                    break;
                default:
                    colStart = Color.FromArgb(255, 188, 80, 144);
                    colEnd = colStart;
                    break;
            }

            return (colStart, colEnd);
        }

        /// <summary>
        /// Draws a time label onto the bitmap on a transparent background (LetterGlyphTool). A
        /// positive fontScale other than 1 scales the font's size; the 0 most callers pass keeps it.
        /// </summary>
        private static void DrawString(this WriteableBitmap writeableBmp, int x, int y, Color color, PortableFontDesc font, string text, double fontScale)
        {
            if (fontScale > 0 && fontScale != 1.0)
            {
                // The scaled size is rounded to whole units; for example EmSize 12 with scale 1.25
                // gives 15.
                font = new PortableFontDesc(font.FontName, (int)Math.Round(font.EmSize * fontScale), font.IsBold, font.IsItalic, font.IsClearType);
            }

            LetterGlyphTool.DrawStringX(writeableBmp, x, y, color, font, text, 0, Colors.Transparent);
        }

        /// <summary>
        /// pp is pixels per second. Major lines fall every 60 s from 0, minor lines every 30 s from
        /// 30 s, and each line has 5-pixel ticks at top and bottom. Example: iw 600 and songLen 300
        /// give pp 2, majors at x 0, 120 … 480, and minors at 60, 180 … 540.
        /// </summary>
        public static void DrawMarkers(WriteableBitmap writeableBmp, int iw, int ih, double songLen, bool withText = false)
        {
            if (HeliumGlobal.Instance.HideMarkersInWaveForm)
            {
                return;
            }

            var desc = new PortableFontDesc("Arial", 12, false, false);

            double pp = iw/songLen;
            // pp is negative only when songLen is negative. A songLen of 0 makes pp infinite, so
            // only the line at x 0 is drawn.
            if (pp < 0) return;
            double ofs = 0;
            var markerHil = Color.FromArgb(32, 241, 241, 241);
            var markerColL = Color.FromArgb(16, 241, 241, 241);
            var textCol = Color.FromArgb(128, 241, 241, 241);

            // The light theme uses dark grey at the same alphas in place of near-white.
            if (HeliumGlobal.Instance.UseLightTheme)
            {
                markerHil = Color.FromArgb(32, 34, 34, 35);
                markerColL = Color.FromArgb(16, 34, 34, 35);
                textCol = Color.FromArgb(128, 34, 34, 35);
            }
            while (ofs < iw)
            {
                // FillRectangle takes a packed ARGB int. From x ofs to the same x, the rectangle
                // is a one-pixel-wide vertical band.
                int color = markerHil.A << 24 | markerHil.R << 16 | markerHil.G << 8 | markerHil.B;
                writeableBmp.FillRectangle((int)ofs, 0, (int)ofs, ih, color, true);
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, 5, textCol);
                writeableBmp.DrawLine((int) ofs, ih - 5, (int) ofs, ih, textCol);
                
                ofs += pp*60;
            }
            ofs = pp*30;
            while (ofs < iw)
            {
                int color = markerColL.A << 24 | markerColL.R << 16 | markerColL.G << 8 | markerColL.B;
                writeableBmp.FillRectangle((int)ofs, 0, (int)ofs, ih, color, true);
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, 5, markerHil);
                writeableBmp.DrawLine((int) ofs, ih - 5, (int) ofs, ih, markerHil);

                ofs += pp*60;
            }
            // When labels are wanted, the 30 s lines are drawn again at a 30 s step, which also
            // covers the major positions.
            if (withText)
            {
                int sec = 0;
                ofs = pp*30;
                while (ofs < iw)
                {
                    int color = markerColL.A << 24 | markerColL.R << 16 | markerColL.G << 8 | markerColL.B;
                    writeableBmp.FillRectangle((int)ofs, 0, (int)ofs, ih, color, true);
                    writeableBmp.DrawLine((int) ofs, 0, (int) ofs, 5, markerHil);
                    writeableBmp.DrawLine((int) ofs, ih - 5, (int) ofs, ih, markerHil);

                    // y = ih puts the text in the strip below the waveform, which callers allocate
                    // as extra bitmap height. The -12 roughly centres a label on its line, and the
                    // line at x 0 gets no label.
                    if (ofs > 0) writeableBmp.DrawString((int) ofs - 12, ih, textCol, desc, TalrofenHelpers.FormatTime((long)sec), 0);

                    ofs += pp*30;
                    sec += 30;
                }
            }
        }

        /// <summary>
        /// Same layout as DrawMarkers, but with majors every 120 s and minors every 60 s, offset by
        /// 60 s.
        /// </summary>
        public static void DrawMarkersSplitters(WriteableBitmap writeableBmp, int iw, int ih, double songLen, bool withText = false)
        {
            if (HeliumGlobal.Instance.HideMarkersInWaveForm)
            {
                return;
            }
            var desc = new PortableFontDesc("Arial", 12, false, false);

            double pp = iw/songLen;
            if (pp < 0) return;
            double ofs = 0;
            var markerHil = Color.FromArgb(32, 241, 241, 241);
            var markerColL = Color.FromArgb(16, 241, 241, 241);
            var textCol = Color.FromArgb(128, 241, 241, 241);

            if (HeliumGlobal.Instance.UseLightTheme)
            {
                markerHil = Color.FromArgb(32, 34, 34, 35);
                markerColL = Color.FromArgb(16, 34, 34, 35);
                textCol = Color.FromArgb(128, 34, 34, 35);
            }
            while (ofs < iw)
            {
                int color = markerHil.A << 24 | markerHil.R << 16 | markerHil.G << 8 | markerHil.B;
                writeableBmp.FillRectangle((int)ofs, 0, (int)ofs, ih, color, true);
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, 5, textCol);
                writeableBmp.DrawLine((int) ofs, ih - 5, (int) ofs, ih, textCol);
                
                ofs += pp*120;
            }
            ofs = pp*60;
            while (ofs < iw)
            {
                int color = markerColL.A << 24 | markerColL.R << 16 | markerColL.G << 8 | markerColL.B;
                writeableBmp.FillRectangle((int)ofs, 0, (int)ofs, ih, color, true);
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, 5, markerHil);
                writeableBmp.DrawLine((int) ofs, ih - 5, (int) ofs, ih, markerHil);

                ofs += pp*120;
            }
            if (withText)
            {
                int sec = 0;
                // Labels step every 60 s from the first minor position.
                ofs = pp*60;
                while (ofs < iw)
                {
                    int color = markerColL.A << 24 | markerColL.R << 16 | markerColL.G << 8 | markerColL.B;
                    writeableBmp.FillRectangle((int)ofs, 0, (int)ofs, ih, color, true);
                    writeableBmp.DrawLine((int) ofs, 0, (int) ofs, 5, markerHil);
                    writeableBmp.DrawLine((int) ofs, ih - 5, (int) ofs, ih, markerHil);

                    if (ofs > 0) writeableBmp.DrawString((int) ofs - 12, ih, textCol, desc, TalrofenHelpers.FormatTime((long)sec), 0);
                    
                    ofs += pp*60;
                    sec += 60;
                }
            }
        }

        /// <summary>
        /// Full-height lines with no bands, drawn even when markers are hidden in settings: majors
        /// every 60 s, minors every 30 s offset, and 3-pixel ticks below ih every 10 s.
        /// </summary>
        public static void DrawMarkersLines(WriteableBitmap writeableBmp, int iw, int ih, double songLen, bool withText = false)
        {
            var desc = new PortableFontDesc("Arial", 12, false, false);

            double pp = iw/songLen;
            double ofs = 0;
            var markerHil = Color.FromArgb(128, 241, 241, 241);
            var markerCol = Color.FromArgb(176, 241, 241, 241);

            if (HeliumGlobal.Instance.UseLightTheme)
            {
                markerHil = Color.FromArgb(128, 34, 34, 35);
                markerCol = Color.FromArgb(176, 34, 34, 35);
            }
            while (ofs < iw)
            {
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, ih, markerCol);
                ofs += pp*60;
            }
            ofs = pp*30;
            while (ofs < iw)
            {
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, ih, markerHil);

                ofs += pp*60;
            }
            if (withText)
            {
                // sec starts at 30 to match the first label position at pp*30.
                int sec = 30;
                ofs = pp*30;
                while (ofs < iw)
                {
                    // Labels use the stronger markerCol and sit 16 px left of their line.
                    if (ofs > 0) writeableBmp.DrawString((int) ofs - 16, ih, markerCol, desc, TalrofenHelpers.FormatTime((long)sec), 0);
                    
                    ofs += pp*30;
                    sec += 30;
                }
            }
            // Ticks run from ih to ih+3 in the strip below the waveform. With pp 2 they fall every
            // 20 px.
            ofs = 0;
            while (ofs < iw)
            {
                writeableBmp.DrawLine((int) ofs, ih, (int) ofs, ih + 3, markerHil);

                ofs += pp*10;
            }
        }

        /// <summary>
        /// Spacing shrinks as zoom grows. zoomfac must be nonzero, because the integer division
        /// throws on 0.
        /// </summary>
        public static void DrawMarkersLinesSpiltter(WriteableBitmap writeableBmp, int iw, int ih, double songLen, bool withText = false, int zoomfac = 1)
        {
            var desc = new PortableFontDesc("Arial", 12, false, false);

            double pp = iw/songLen;
            double ofs = 0;
            var markerHil = Color.FromArgb(128, 241, 241, 241);
            var markerCol = Color.FromArgb(176, 241, 241, 241);

            if (HeliumGlobal.Instance.UseLightTheme)
            {
                markerHil = Color.FromArgb(128, 34, 34, 35);
                markerCol = Color.FromArgb(176, 34, 34, 35);
            }
            // Integer division happens before the ×2.5. Zoom 1 gives 300 and 150 s, zoom 2 gives
            // 150 and 75, zoom 3 gives 100 and 50, and zoom 7 gives 17×2.5 = 42.5 and 8×2.5 = 20.
            double sec2 = 120 / zoomfac * 2.5;
            double sec = 60 / zoomfac * 2.5;
            while (ofs < iw)
            {
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, ih, markerCol);
                ofs += pp*sec2;
            }
            ofs = pp * sec;
            while (ofs < iw)
            {
                writeableBmp.DrawLine((int) ofs, 0, (int) ofs, ih, markerHil);

                ofs += pp * sec2;
            }
            if (withText)
            {
                // The labels use the double overload of FormatTime, because sec can be fractional,
                // for example 42.5.
                double sec3 = sec;
                ofs = pp * sec;
                while (ofs < iw)
                {
                    if (ofs > 0)
                        writeableBmp.DrawString((int) ofs - 16, ih, markerCol, desc, TalrofenHelpers.FormatTime(sec3), 0);

                    ofs += pp * sec;
                    sec3 += sec;
                }
            }
        }
        
        /// <summary>
        /// The label step is chosen from seconds per pixel (percSong). The result is 1 s up to
        /// 0.015, 2 up to 0.02, 5 up to 0.1, 10 up to 0.2, 20 up to 0.3, 30 below 0.5, 60 below 1,
        /// and otherwise the rounded value × 120. Example: 300 s over 1000 px is 0.3, so labels
        /// fall every 20 s.
        /// </summary>
        public static void DrawMarkersTexts(WriteableBitmap writeableBmp, int iw, int ih, double songLen)
        {
            if (HeliumGlobal.Instance.HideMarkersInWaveForm)
            {
                return;
            }
            var desc = new PortableFontDesc("Arial", 12, false, false);

            double pp = iw/songLen;
            if (pp < 0) return;
            var textCol = Color.FromArgb(176, 241, 241, 241);

            if (HeliumGlobal.Instance.UseLightTheme)
            {
                textCol = Color.FromArgb(176, 34, 34, 35);
            }

            double percSong = songLen / iw;
            // Math.Round uses banker's rounding, so 1.8 and 2.5 both give 2 and then a 240 s step.
            double roundPercSong = Math.Round(percSong);
            int second = 1;
            if(percSong > 0.015)
            {
                if(percSong <= 0.02)
                {
                    second = 2;
                }
                else if(percSong <= 0.1)
                {
                    second = 5;
                }
                else if(percSong <= 0.2)
                {
                    second = 10;
                }
                else if (percSong <= 0.3)
                {
                    second = 20;
                }
                else if (percSong >= 0.3 && percSong < 0.5)
                {
                    second = 30;
                }
                else if (percSong >= 0.5 && percSong < 1)
                {
                    second = 60;
                }
                else
                {
                    second = (int)(roundPercSong * 2 * 60);
                }
            }

            int sec = second;
            double ofs = pp * second;
            var start = second;
            while (ofs < iw)
            {
                // Of the label drawers, this is the only one that passes FontScaleFactor; the
                // others pass 0, which keeps the 12-unit font.
                if (ofs > 0) writeableBmp.DrawString((int) ofs - 16, ih, textCol, desc, TalrofenHelpers.FormatTime((long)sec), HeliumGlobal.Instance.FontScaleFactor);

                ofs += pp * second;
                sec += start;
            }
        }

        /// <summary>
        /// Each per-column helper draws column x and returns the y values that the next column
        /// joins from; -1 means no previous column. Here the left channel is centred at
        /// fourthHeight in the top half and the right at fourthHeight + halfHeight. Example: height
        /// 100 gives fourthHeight 25, and left 16384 gives 0.5*25 + 25 = 37.5, truncated to 37.
        /// </summary>
        static (int, int) DrawWaveformTwoChannels(Un4seen.Bass.Misc.WaveForm.WaveBuffer wavData, double ofs, int fourthHeight, WriteableBitmap writeableBmp, int prevLeft, int prevRight, System.Windows.Media.Color actualColor, int halfHeight, int x)
        {
            double f;
            // Dividing by 32768 maps the 16-bit sample to the range −1 to just under 1.
            f = (double) wavData.data[(int) ofs].left/32768;
            f = f*fourthHeight + fourthHeight;
            writeableBmp.DrawLine(x, (int) f, x, fourthHeight, actualColor);
            if (prevLeft != -1)
            {
                // The antialiased segment links the previous column's peak to this one, which
                // smooths the outline between columns.
                writeableBmp.DrawLineAa(x - 1, prevLeft, x, (int) f, actualColor, 1);
            }
            prevLeft = (int) f;

            f = (double) wavData.data[(int) ofs].right/32768;
            f = f*fourthHeight + fourthHeight + halfHeight;
            writeableBmp.DrawLine(x, (int) f, x, fourthHeight + halfHeight, actualColor);
            if (prevRight != -1)
            {
                writeableBmp.DrawLineAa(x - 1, prevRight, x, (int) f, actualColor, 1);
            }
            prevRight = (int) f;
            return (prevLeft, prevRight);
        }

        /// <summary>
        /// The top half grows upward from halfHeight by |left|, and the bottom half grows downward
        /// by |right|. Example: halfHeight 50 with |left| 16384 gives (1 − 0.5)*50 = 25, a line
        /// from y 25 to 50.
        /// </summary>
        static (int, int) DrawWaveformMix(Un4seen.Bass.Misc.WaveForm.WaveBuffer wavData, double ofs, int yMargin, WriteableBitmap writeableBmp, int prevLeft, int prevRight, Color actualColor, int halfHeight, int x)
        {
            // The sample is widened to int before Math.Abs, because Math.Abs(short.MinValue)
            // throws OverflowException.
            double f = Math.Abs ((int) wavData.data[(int) ofs].left);
            f /= 32768;
            f = 1 - f;
            f *= halfHeight - yMargin;
            writeableBmp.DrawLine(x, (int) f, x, halfHeight, actualColor);
            if (prevLeft != -1)
            {
                writeableBmp.DrawLineAa(x - 1, prevLeft, x, (int) f, actualColor, 1);
            }
            prevLeft = (int) f;

            f = Math.Abs((int) wavData.data[(int) ofs].right)/32768d;
            f *= halfHeight - yMargin;
            writeableBmp.DrawLine(x, halfHeight, x, halfHeight + (int) f, actualColor);
            if (prevRight != -1)
            {
                writeableBmp.DrawLineAa(x - 1, prevRight, x, (int) f + halfHeight, actualColor, 1);
            }
            prevRight = halfHeight + (int) f;
            return (prevLeft, prevRight);
        }

        /// <summary>
        /// Both halves use the signed average of the two channels, so the drawing mirrors about
        /// halfHeight. An average of 16384 with halfHeight 50 gives spans 25–50 and 50–75; a
        /// negative average covers the same span.
        /// </summary>
        static (int, int) DrawWaveformMono(Un4seen.Bass.Misc.WaveForm.WaveBuffer wavData, double ofs, int yMargin, WriteableBitmap writeableBmp, int prevLeft, int prevRight, Color actualColor, int halfHeight, int x)
        {
            short left = wavData.data[(int) ofs].left;
            int right = wavData.data[(int) ofs].right;
            double f = (left + right) / 2d;
            f /= 32768;
            f = 1 - f;
            f *= halfHeight - yMargin;
            writeableBmp.DrawLine(x, (int) f, x, halfHeight, actualColor);
            if (prevLeft != -1)
            {
                writeableBmp.DrawLineAa(x - 1, prevLeft, x, (int) f, actualColor, 1);
            }
            prevLeft = (int) f;

            f = (left + right) / 2d / 32768;
            f *= halfHeight - yMargin;
            writeableBmp.DrawLine(x, halfHeight, x, halfHeight + (int) f, actualColor);
            if (prevRight != -1)
            {
                writeableBmp.DrawLineAa(x - 1, prevRight, x, (int) f + halfHeight, actualColor, 1);
            }
            prevRight = halfHeight + (int) f;
            return (prevLeft, prevRight);
        }

        /// <summary>
        /// Returns without drawing during a track switch, when no waveform buffer exists, or when
        /// the border has zero width.
        /// </summary>
        public static void DrawWaveForm(double mixerPosition, Border waveFormBorder, Image waveFormImage, bool mouseOverWaveForm, Point mouseOverWaveFormPoint, ref int oldWidth)
        {
            var bassPlayer = ServiceLocator.Instance.BassPlayer;
            if (bassPlayer.TrackSwitchInProgress)
            {
                return;
            }

            var wavData = ServiceLocator.Instance.BassWaveform.WaveBuffer;
            if (wavData?.data == null)
            {
                return;
            }

            int offset = 0;
            int length = wavData.data.Length;
            // For a track with a parent, only its own section of the buffer is drawn, with the
            // start and end offsets scaled by 100 into buffer indices.
            if (bassPlayer.ParentId > 0)
            {
                offset = bassPlayer.SongStartOffset*100;
                length = bassPlayer.SongEndOffset*100;
            }

            int width = (int) waveFormBorder.ActualWidth;
            if (width == 0) return;

            int height = HeliumGlobal.Instance.WaveformHeight;
            int halfHeight = height/2;
            int fourthHeight = height/4;
            // The extra 16 rows hold the time labels below the waveform.
            var writeableBmp = BitmapFactory.New(width, height + 16);
            if (width != oldWidth)
            {
                // oldWidth is passed by ref so the caller keeps the last drawn width.
                oldWidth = width;
            }
            // Integer step per column, for example 30000 entries over 1000 px gives 30. The
            // remainder is dropped. When there are fewer entries than columns, delta is 0 and
            // every column reads the same sample.
            int delta = (length - offset)/width;
            double ofs = offset;
            System.Windows.Media.Color waveGrey = Color.FromRgb(68, 68, 69);
            if (HeliumGlobal.Instance.UseLightTheme)
            {
                waveGrey = Color.FromRgb(153, 153, 154);
            }
            int yMargin = 0;
            System.Windows.Media.Color waveSep = Color.FromArgb(192, 241, 241, 241);
            if (HeliumGlobal.Instance.UseLightTheme)
            {
                waveSep = Color.FromArgb(192, 34, 34, 35);
            }
            VisualizationType t = HeliumGlobal.Instance.VisualizationType;
            using (BitmapContext context = writeableBmp.GetBitmapContext())
            {
                writeableBmp.Clear(VisualStudio2013Palette.Palette.MainColor);

                // Markers are drawn first so the waveform paints over them.
                DrawMarkers(writeableBmp, width, height, bassPlayer.SongLengthDouble, false);

                int prevLeft = -1;
                int prevRight = -1;
                // Columns left of the playhead get the gradient. While hovering, the columns
                // between the pointer and the playhead are dimmed. Example: playhead 0.5 of 1000
                // px and pointer at 300 give gradient up to 300, dim from 301 to 499, and grey
                // from 500. A pointer at 700 gives gradient below 500, dim from 500 to 699, and
                // grey from 700.
                for (int x = 0; x < width; x++)
                {
                    double wPos = (double) x/(double) width;
                    Color actualColor = waveGrey;
                    // Since x < width, pos is always 0 to 99, which matches the gradient lists'
                    // index range.
                    int pos = (int) ((double) x/(double) width*100);
                    if (mouseOverWaveForm)
                    {
                        if (wPos < mixerPosition)
                        {
                            if (x > mouseOverWaveFormPoint.X)
                                actualColor = _waveFormGradientDim[pos];
                            else
                                actualColor = _waveFormGradient[(int) ((double) x/(double) width*100)];
                        }
                        else
                        {
                            if (x < mouseOverWaveFormPoint.X)
                                actualColor = _waveFormGradientDim[(int) ((double) x/(double) width*100)];
                            else
                                actualColor = waveGrey;
                        }
                    }
                    else
                    {
                        if (wPos < mixerPosition)
                            actualColor = _waveFormGradient[(int) ((double) x/(double) width*100)];
                        else
                            actualColor = waveGrey;
                    }
                    // Any other VisualizationType leaves the column blank, while ofs still
                    // advances.
                    if (t == VisualizationType.WaveFormTwoChannels)
                    {
                        (prevLeft, prevRight) = DrawWaveformTwoChannels(wavData, ofs, fourthHeight, writeableBmp, prevLeft, prevRight, actualColor, halfHeight, x);
                    }
                    else if (t == VisualizationType.WaveFormMix)
                    {
                        (prevLeft, prevRight) = DrawWaveformMix(wavData, ofs, yMargin, writeableBmp, prevLeft, prevRight, actualColor, halfHeight, x);
                    }
                    else if (t == VisualizationType.WaveFormMono)
                    {
                        (prevLeft, prevRight) = DrawWaveformMono(wavData, ofs, yMargin, writeableBmp, prevLeft, prevRight, actualColor, halfHeight, x);
                    }
                    ofs += delta;
                }
                // Labels are drawn after the waveform so it does not cover them; they land in the
                // bottom strip.
                DrawMarkersTexts(writeableBmp, width, height, bassPlayer.SongLength);
                // The playhead is a full-height line at the mixer position fraction of the width.
                int xp = (int) (mixerPosition*width);
                writeableBmp.DrawLine(xp, 0, xp, height, waveSep);
                

                waveFormImage.Source = writeableBmp;
                // Freezing makes the bitmap immutable, so WPF can use it without further change
                // tracking.
                if (waveFormImage.Source.CanFreeze)
                {
                    waveFormImage.Source.Freeze();
                }
            }
        }

        /// <summary>
        /// The bitmap is the viewer width less 8, times zoomFactor, so it can scroll. Its height is
        /// fixed at 120 plus a 24-row strip for ticks and labels. The selection's X and Y are
        /// seconds, turned into pixels with oneSec, which is pixels per second.
        /// </summary>
        public static void DrawWaveFormJoiner(Un4seen.Bass.Misc.WaveForm.WaveBuffer wavData, ScrollViewer waveFormBorder, Image waveFormImage, double songLength, Point selection, int zoomFactor, ref int oldWidth)
        {
            if (wavData == null)
            {
                return;
            }

            int offset = 0;
            int length = wavData.data.Length;

            int width = (int) waveFormBorder.ActualWidth - 8;
            if (width <= 0) return;

            width *= zoomFactor;
            int height = 120;
            int halfHeight = height/2 - 1;
            var writeableBmp = BitmapFactory.New(width, height + 24);
            if (width != oldWidth)
            {
                oldWidth = width;
            }
            int delta = (length - offset)/width;
            double ofs = offset;
            // Example: 2000 px for a 400 s song gives 5 px per second, so a selection from 10 to
            // 20 s covers x 50 to 99.
            double oneSec = width/songLength;
            using (BitmapContext context = writeableBmp.GetBitmapContext())
            {
                writeableBmp.Clear(VisualStudio2013Palette.Palette.MainColor);

                DrawMarkers(writeableBmp, width, 120, songLength, false);

                int prevLeft = -1;
                int prevRight = -1;
                for (int x = 0; x < width; x++)
                {
                    int pos = (int) ((double) x/(double) width*100);
                    double selSX = (selection.X * oneSec);
                    double selDX = (selection.Y * oneSec);
                    Color actualColor = _waveFormGradientJoin[pos];
                    // Selected columns get a translucent grey backdrop over rows 0 to 119 and the
                    // full gradient; the others keep the join gradient.
                    if (x >= selSX && x < selDX)
                    {
                        writeableBmp.DrawLine(x, 0, x, 119, Color.FromArgb(80, 176, 176, 176));
                        actualColor = _waveFormGradient[pos];
                    }
                    
                    // This is the same mirrored-magnitude drawing as DrawWaveformMix with no
                    // margin, using halfHeight 59 so the lower half stays within the 120 rows.
                    double f = Math.Abs((int) wavData.data[(int) ofs].left);
                    f /= 32768;
                    f = 1 - f;
                    f *= halfHeight;
                    writeableBmp.DrawLine(x, (int) f, x, halfHeight, actualColor);
                    if (prevLeft != -1)
                    {
                        writeableBmp.DrawLineAa(x - 1, prevLeft, x, (int) f, actualColor, 1);
                    }
                    prevLeft = (int) f;

                    f = Math.Abs((int) wavData.data[(int) ofs].right)/32768d;
                    f *= halfHeight;
                    writeableBmp.DrawLine(x, halfHeight, x, halfHeight + (int) f, actualColor);
                    if (prevRight != -1)
                    {
                        writeableBmp.DrawLineAa(x - 1, prevRight, x, (int) f + halfHeight, actualColor, 1);
                    }
                    prevRight = halfHeight + (int) f;

                    ofs += delta;
                }
                
                // The lines and labels go on after the waveform so they stay visible on top of it.
                DrawMarkersLines(writeableBmp, width, 120, songLength, true);

                waveFormImage.Source = writeableBmp;
                // The Image is sized to the zoomed width so the ScrollViewer can scroll across it.
                waveFormImage.Width = width;
            }
        }

        /// <summary>
        /// Draws the same layout as DrawWaveFormJoiner, but with 120/60 s marker bands and an
        /// overlay whose spacing depends on zoom.
        /// </summary>
        public static void DrawWaveFormSplitter(Un4seen.Bass.Misc.WaveForm.WaveBuffer wavData, ScrollViewer waveFormBorder, Image waveFormImage, double songLength, Point selection, int zoomFactor, ref int oldWidth)
        {
            if (wavData == null)
            {
                return;
            }

            int offset = 0;
            int length = wavData.data.Length;

            int width = (int) waveFormBorder.ActualWidth - 8;
            if (width <= 0) return;

            width *= zoomFactor;
            int height = 120;
            int halfHeight = height/2 - 1;
            var writeableBmp = BitmapFactory.New(width, height + 24);
            if (width != oldWidth)
            {
                oldWidth = width;
            }
            int delta = (length - offset)/width;
            double ofs = offset;
            
            double oneSec = width/songLength;
            using (BitmapContext context = writeableBmp.GetBitmapContext())
            {
                writeableBmp.Clear(VisualStudio2013Palette.Palette.MainColor);

                DrawMarkersSplitters(writeableBmp, width, 120, songLength, false);

                int prevLeft = -1;
                int prevRight = -1;
                for (int x = 0; x < width; x++)
                {
                    int pos = (int) ((double) x/(double) width*100);
                    double selSX = (selection.X * oneSec);
                    double selDX = (selection.Y * oneSec);
                    Color actualColor = _waveFormGradientJoin[pos];
                    actualColor = Color.FromRgb(255, 64, 221);
                    // The selection's columns get the same grey backdrop as in the joiner.
                    if (x >= selSX && x < selDX)
                    {
                        writeableBmp.DrawLine(x, 0, x, 119, Color.FromArgb(80, 176, 176, 176));
                        actualColor = _waveFormGradient[pos];
                    }

                    actualColor = Color.FromRgb(255, 64, 221);
                    double f = Math.Abs((int) wavData.data[(int) ofs].left);
                    f /= 32768;
                    f = 1 - f;
                    f *= halfHeight;
                    writeableBmp.DrawLine(x, (int) f, x, halfHeight, actualColor);
                    if (prevLeft != -1)
                    {
                        writeableBmp.DrawLineAa(x - 1, prevLeft, x, (int) f, actualColor, 1);
                    }
                    prevLeft = (int) f;

                    f = Math.Abs((int) wavData.data[(int) ofs].right)/32768d;
                    f *= halfHeight;
                    writeableBmp.DrawLine(x, halfHeight, x, halfHeight + (int) f, actualColor);
                    if (prevRight != -1)
                    {
                        writeableBmp.DrawLineAa(x - 1, prevRight, x, (int) f + halfHeight, actualColor, 1);
                    }
                    prevRight = halfHeight + (int) f;

                    ofs += delta;
                }
                
                // zoomFactor drives the overlay spacing and must be nonzero.
                DrawMarkersLinesSpiltter(writeableBmp, width, 120, songLength, true, zoomFactor);

                waveFormImage.Source = writeableBmp;
                waveFormImage.Width = width;
            }
        }

        /// <summary>
        /// With updateAll, the spectrogram is rebuilt from the FFT frames and stored in
        /// _bufferArray. Every call then copies that cache into a new bitmap and draws the
        /// darkening, the playhead and the labels over it.
        /// </summary>
        public static void PerformDrawSpectogram(bool updateAll, bool partial, double calculatedLength, Border waveFormBorder, bool mouseOverWaveForm, Point mouseOverWaveFormPoint, Image waveFormImage, double mixerPosition)
        {
            var bassPlayer = ServiceLocator.Instance.BassPlayer;
            int width = (int) waveFormBorder.ActualWidth;
            int height = HeliumGlobal.Instance.WaveformHeight;
            int fftSize = BassFftHelper.FftSize;
            var _fftData = BassFftHelper.FftData;
            double _fftPeakValue = BassFftHelper.FftPeakValue;
            if (updateAll)
            {
                // oneSec is the number of FFT bins per pixel row; fftSize 1024 over height 128
                // gives 8.
                double oneSec = (double)fftSize / height;

                int n = fftSize + 1;
                var wf = BitmapFactory.New(width, height + 16);
                // This is FFT frames per column. For example, 500 frames over 1000 px gives 0.5,
                // so each frame spans two columns. With partial, the spacing follows the expected
                // full length instead, and the loop stops once the frames run out.
                double samplesToConsume2 = _fftData.Count / ((double)width);
                if (partial)
                {
                    samplesToConsume2 = calculatedLength / width;
                }
                Debug.WriteLine("Sample per S: " + samplesToConsume2);
                double f = 0;
                int max = Int32.MinValue;
                int min = Int32.MaxValue;
                double scaling = BassFftHelperMethods.SpectrogramScale;
                using (BitmapContext context = wf.GetBitmapContext())
                {
                    wf.Clear(VisualStudio2013Palette.Palette.MainColor);

                    for (int x = 0; x < width; x++)
                    {
                        int p = 0;
                        float lastY = 0;
                        if (partial && (int)f >= _fftData.Count) break;
                        // Bin 0 is skipped, and the guard skips bins beyond a frame's length and
                        // frame indices out of range.
                        for (int i = 1; i < n; i++)
                        {
                            if (f >= 0 && (int)f < _fftData.Count && i < _fftData[(int)f].Length)
                            {
                                // The magnitude is square-rooted, scaled, and stretched toward a 0
                                // to 65535 range. p keeps the largest value in the current row
                                // band.
                                int val = (int)((Math.Sqrt(_fftData[(int) f][i]) * scaling) * 65535);
                                if (p < val)
                                {
                                    p = val;
                                }
                                if (p < 0)
                                {
                                    p = 0;
                                }
                                if (min > p)
                                {
                                    min = p;
                                }
                                if (max < p)
                                {
                                    max = p;
                                }

                                // p is divided by a fraction of the peak to give a colour-bend
                                // index, then clamped to 5119 and to the ColorBend count. A zero
                                // peak makes p/0 infinite, which clamps to the top, or NaN when p
                                // is 0, which is set to 0.
                                double v = _fftPeakValue / 5184;
                                double sss = (p / v);
                                if (sss >= 5120)
                                {
                                    sss = 5119;
                                }
                                if (sss < 0)
                                {
                                    sss = 0;
                                }
                                if (sss >= FftColorHelper.ColorBend.Count)
                                {
                                    sss = FftColorHelper.ColorBend.Count - 1;
                                }
                                if (Double.IsNaN(sss)) sss = 0;
                                int index = (int) sss;
                                
                                if (index < 0) index = 0;

                                int colorIndex = FftColorHelper.ColorBend[index];
                                // The palette index from ColorBend is clamped to the FftColors
                                // count as well.
                                if (colorIndex >= FftColorHelper.FftColors.Count)
                                    colorIndex = FftColorHelper.FftColors.Count - 1;
                                System.Drawing.Color svgbolor = FftColorHelper.FftColors[colorIndex];
                                // The red, green and blue of the palette colour go straight to
                                // SetPixel.
                                byte alfa = svgbolor.R;
                                byte alfa1 = svgbolor.G;
                                byte alfa2 = svgbolor.B;
                                // cmp is the pixel row that bin i falls in. A pixel is written
                                // only when the row advances, so each row shows the peak of its
                                // own bins. Rows count up from the bottom, so low frequencies sit
                                // low.
                                float cmp = (float)Math.Round(i / oneSec) - 1;
                                if (cmp > lastY)
                                {
                                    try
                                    {
                                        float yp = (height - lastY);
                                        // The range check keeps writes in rows 0 to height-1, out
                                        // of the marker strip.
                                        if (yp >= 0 && yp <= height - 1)
                                        {
                                            wf.SetPixel(x, (int)yp, alfa, alfa1, alfa2);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.WriteLine(ex.Message);
                                        Debug.WriteLine((height - lastY));
                                    }
                                    lastY = (float)Math.Round(i / oneSec) - 1;
                                    // p is reset so the next band starts its own maximum.
                                    p = 0;
                                }
                            }
                        }
                        f += samplesToConsume2;
                    }
                    // Markers are drawn before caching, so they become part of the cached image.
                    DrawMarkers(wf, width, height, bassPlayer.SongLengthDouble, false);
                }
                _bufferArray = wf.ToByteArray();
            }
            // The overlay phase runs on every call and works on a fresh bitmap, so the cache is
            // never changed.
            var wf2 = BitmapFactory.New(width, height + 16);
            Color cPointer = Color.FromArgb(192, 241, 241, 241);
            Color cSel = Color.FromArgb(96, 0, 0, 0);
            Color cFutures = Color.FromArgb(144, 0, 0, 0);
            using (BitmapContext context = wf2.GetBitmapContext())
            {
                try
                {
                    // Any failure copying the cache is swallowed, including a null cache before
                    // the first full render. The overlays are then drawn on the bitmap as created.
                    wf2.FromByteArray(_bufferArray);
                }
                catch (Exception)
                {
                    
                }

                int posMouseOverLine = (int)(mixerPosition * width);
                // While hovering, the span between the playhead and the pointer gets a light
                // shade, and everything right of whichever of the two is farther right gets a
                // heavier shade. Example: playhead 400 and pointer 250 give light from 250 to 400
                // and heavy from 400; pointer 600 gives light from 400 to 600 and heavy from 600.
                if (mouseOverWaveForm)
                {
                    double mx = mouseOverWaveFormPoint.X;
                    int fs = (int)posMouseOverLine;
                    int fe = (int)mx;
                    if(mx< posMouseOverLine)
                    {
                        fs = (int)mx;
                        fe = (int)posMouseOverLine;
                    }
                    int color = cSel.A << 24 | cSel.R << 16 | cSel.G << 8 | cSel.B;
                    wf2.FillRectangle(fs, 0, (int)fe, height, color);
                    fs = (int)mx;
                    if (posMouseOverLine > fs)
                    {
                        fs = posMouseOverLine;
                    }
                    color = cFutures.A << 24 | cFutures.R << 16 | cFutures.G << 8 | cFutures.B;
                    wf2.FillRectangle(fs, 0, width, height, color);
                }
                else
                {
                    // Without hover, everything right of the playhead gets the heavier shade.
                    int color = cFutures.A << 24 | cFutures.R << 16 | cFutures.G << 8 | cFutures.B;
                    wf2.FillRectangle(posMouseOverLine, 0, width, height, color);
                }
                wf2.DrawLine(posMouseOverLine, 0, posMouseOverLine, height, cPointer);
                
                // Labels are drawn last, in the strip below the spectrogram, so no shading covers
                // them.
                DrawMarkersTexts(wf2, width, height, bassPlayer.SongLength);
            }
            waveFormImage.Source = wf2;
            // Freezing makes the finished bitmap immutable before WPF displays it.
            if (waveFormImage.Source.CanFreeze)
            {
                waveFormImage.Source.Freeze();
            }
        }

    }
}
