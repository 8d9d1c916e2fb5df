/*
 * Draws text onto a WriteableBitmap with WPF's own text rendering. The string is laid out with
 * FormattedText and rendered into an offscreen RenderTargetBitmap two pixels larger than the text
 * in each direction. That image is then blitted onto the target with its top-left corner at (x,
 * y).
 */
using Helium.App.Helpers.BitmapEx;
using Helium.Core.Utils;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FontDescriptor = Helium.App.Helpers.BitmapEx.PortableFontDesc;

namespace Helium.App.Classes.BassHelpers
{
    public static class WriteableBitmapHelpers
    {
        public static void DrawStringNative(
            this WriteableBitmap target,
            string text,
            double x, double y,
            double fontSize,
            Color color,
            Typeface typeFace)
        {
            // Null or empty text draws nothing.
            if (string.IsNullOrEmpty(text))
                return;

            var dv = new DrawingVisual();
            var ft = new FormattedText(
                text,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                typeFace,
                fontSize,
                new SolidColorBrush(color),
                VisualTreeHelper.GetDpi(dv).PixelsPerDip
            );

            int width = (int)Math.Ceiling(ft.Width) + 2;
            int height = (int)Math.Ceiling(ft.Height) + 2;

            // The offscreen image uses premultiplied Pbgra32, and pixels not covered by glyphs
            // stay transparent.
            var rtb = new RenderTargetBitmap(
                width, height,
                96, 96,
                PixelFormats.Pbgra32);

            using (var dc = dv.RenderOpen())
            {
                dc.DrawText(ft, new Point(0, 0));
            }

            rtb.Render(dv);

            var tmp = new WriteableBitmap(rtb);
            var destRect = new Rect(x, y, width, height);
            var srcRect = new Rect(0, 0, width, height);
            // Copies the whole rendered image, padding included, at 1:1 scale.
            target.Blit(destRect, tmp, srcRect);
        }
    }
}
