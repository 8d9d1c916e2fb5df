/*
 * Draws text into a WriteableBitmap with WPF's text engine. It formats the text, renders it into
 * an off-screen bitmap two pixels larger than the text's measured size, and alpha-blends that
 * bitmap into the target with its top-left corner at x, y.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Helium.App.Classes.BassHelpers;

public static class WriteableBitmapHelpers
{
    public static void DrawStringNative(this WriteableBitmap target, string text, double x, double y, double fontSize,
        Color color, Typeface typeFace)
    {
        if (string.IsNullOrEmpty(text)) return;

        // Step 1: Create a FormattedText
        var drawingVisual = new DrawingVisual();
        // PixelsPerDip comes from the DPI of the drawing visual that later receives the text.
        var formattedText = new FormattedText(
            text,
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            typeFace,
            fontSize,
            new SolidColorBrush(color),
            VisualTreeHelper.GetDpi(drawingVisual).PixelsPerDip);

        // Step 2: Create a RenderTargetBitmap
        var width = (int)Math.Ceiling(formattedText.Width) + 2;
        var height = (int)Math.Ceiling(formattedText.Height) + 2;

        var renderTarget = new RenderTargetBitmap(
            width, height,
            96, 96,
            PixelFormats.Pbgra32);

        // The drawing context has to be closed (here by the using block) before Render, because
        // the visual's content is only committed when it closes.
        using (var dc = drawingVisual.RenderOpen())
        {
            dc.DrawText(formattedText, new Point(0, 0));
        }

        renderTarget.Render(drawingVisual);

        // Step 3: Convert to WriteableBitmap
        var textBitmap = new WriteableBitmap(renderTarget);

        // Step 4: Blit into target at desired position
        var destRect = new Rect(x, y, width, height);
        var srcRect = new Rect(0, 0, width, height);

        // Alpha blending lets the transparent background of the rendered text keep the target's
        // pixels underneath.
        target.Blit(destRect, textBitmap, srcRect, WriteableBitmapExtensions.BlendMode.Alpha);
    }
}
