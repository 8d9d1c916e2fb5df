using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Helium.App.Helpers.BitmapEx
{
    /// <summary>
    /// Draws text onto a WriteableBitmap letter by letter in the font a PortableFontDesc describes, on the given
    /// background colour (the waveform's minute labels).
    /// </summary>
    public static class LetterGlyphTool
    {
        /// <summary>
        /// Draws text with its top-left corner at (x, y); letterSpacing pixels are added after each letter. Null or
        /// empty text draws nothing.
        /// </summary>
        public static void DrawStringX(WriteableBitmap target, int x, int y, Color color, PortableFontDesc font, string text,
            int letterSpacing, Color bgColor)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var typeface = new Typeface(new FontFamily(font.FontName), font.IsItalic ? FontStyles.Italic : FontStyles.Normal,
                font.IsBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            var brush = new SolidColorBrush(color);
            var dv = new DrawingVisual();
            TextOptions.SetTextRenderingMode(dv, font.IsClearType ? TextRenderingMode.ClearType : TextRenderingMode.Grayscale);
            double pixelsPerDip = VisualTreeHelper.GetDpi(dv).PixelsPerDip;

            double width = 0, height = 0;
            using (var dc = dv.RenderOpen())
            {
                // The background is painted first, so the letters are smoothed against it.
                var letters = new List<FormattedText>();
                foreach (char letter in text)
                {
                    var ft = new FormattedText(letter.ToString(), System.Globalization.CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight, typeface, font.EmSize, brush, pixelsPerDip);
                    letters.Add(ft);
                    width += ft.WidthIncludingTrailingWhitespace + letterSpacing;
                    height = Math.Max(height, ft.Height);
                }

                dc.DrawRectangle(new SolidColorBrush(bgColor), null, new Rect(0, 0, Math.Ceiling(width), Math.Ceiling(height)));
                double left = 0;
                foreach (var ft in letters)
                {
                    dc.DrawText(ft, new Point(left, 0));
                    left += ft.WidthIncludingTrailingWhitespace + letterSpacing;
                }
            }

            int w = Math.Max(1, (int)Math.Ceiling(width));
            int h = Math.Max(1, (int)Math.Ceiling(height));
            var rtb = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            target.Blit(new Rect(x, y, w, h), new WriteableBitmap(rtb), new Rect(0, 0, w, h));
        }
    }
}
