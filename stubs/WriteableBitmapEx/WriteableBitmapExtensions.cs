// Stand-in for WriteableBitmapEx (WPF): BitmapFactory, BitmapContext and the drawing extensions on
// WriteableBitmap that the desktop's waveform code calls. Pixels are premultiplied BGRA (Pbgra32),
// read and written through the bitmap's back buffer; drawing outside the bitmap is clipped.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace System.Windows.Media.Imaging
{
    /// <summary>Creates bitmaps in the pixel format the drawing extensions expect.</summary>
    public static class BitmapFactory
    {
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            return new WriteableBitmap(Math.Max(1, pixelWidth), Math.Max(1, pixelHeight), 96, 96, PixelFormats.Pbgra32, null);
        }
    }

    /// <summary>
    /// Locks the bitmap while drawing; nested contexts share the lock. Disposing the outermost one
    /// marks the whole bitmap changed and unlocks it.
    /// </summary>
    public struct BitmapContext : IDisposable
    {
        private readonly WriteableBitmap _bitmap;

        internal BitmapContext(WriteableBitmap bitmap)
        {
            _bitmap = bitmap;
            WriteableBitmapExtensions.Lock(bitmap);
        }

        public void Dispose()
        {
            if (_bitmap != null)
            {
                WriteableBitmapExtensions.Unlock(_bitmap);
            }
        }
    }

    public static class WriteableBitmapExtensions
    {
        public enum BlendMode
        {
            /// <summary>The source is laid over the target through its alpha.</summary>
            Alpha,

            /// <summary>The source replaces the target.</summary>
            None
        }

        [ThreadStatic]
        private static System.Collections.Generic.Dictionary<WriteableBitmap, int> _locks;

        internal static void Lock(WriteableBitmap bmp)
        {
            _locks ??= new System.Collections.Generic.Dictionary<WriteableBitmap, int>();
            _locks.TryGetValue(bmp, out int count);
            if (count == 0)
            {
                bmp.Lock();
            }

            _locks[bmp] = count + 1;
        }

        internal static void Unlock(WriteableBitmap bmp)
        {
            int count = _locks[bmp] - 1;
            if (count == 0)
            {
                _locks.Remove(bmp);
                bmp.AddDirtyRect(new Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight));
                bmp.Unlock();
            }
            else
            {
                _locks[bmp] = count;
            }
        }

        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp) => new BitmapContext(bmp);

        /// <summary>The bitmap's pixels (Pbgra32, one int a pixel, rows PixelWidth long); valid while a context is open.</summary>
        private static unsafe int* Pixels(WriteableBitmap bmp) => (int*)bmp.BackBuffer;

        /// <summary>The colour premultiplied by its alpha, packed as a Pbgra32 pixel.</summary>
        private static int ToPixel(Color color)
        {
            int a = color.A;
            int r = color.R * a / 255, g = color.G * a / 255, b = color.B * a / 255;
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        /// <summary>Source-over of a premultiplied pixel onto another.</summary>
        private static int Over(int src, int dst)
        {
            int sa = (src >> 24) & 0xff;
            if (sa == 255)
            {
                return src;
            }

            int inv = 255 - sa;
            int a = sa + ((dst >> 24) & 0xff) * inv / 255;
            int r = ((src >> 16) & 0xff) + ((dst >> 16) & 0xff) * inv / 255;
            int g = ((src >> 8) & 0xff) + ((dst >> 8) & 0xff) * inv / 255;
            int b = (src & 0xff) + (dst & 0xff) * inv / 255;
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        public static unsafe void Clear(this WriteableBitmap bmp, Color color)
        {
            int pixel = ToPixel(color);
            using (bmp.GetBitmapContext())
            {
                new Span<int>(Pixels(bmp), bmp.PixelWidth * bmp.PixelHeight).Fill(pixel);
            }
        }

        public static unsafe void SetPixel(this WriteableBitmap bmp, int x, int y, byte r, byte g, byte b)
        {
            using (bmp.GetBitmapContext())
            {
                if (x >= 0 && y >= 0 && x < bmp.PixelWidth && y < bmp.PixelHeight)
                {
                    Pixels(bmp)[y * bmp.PixelWidth + x] = ToPixel(Color.FromRgb(r, g, b));
                }
            }
        }

        /// <summary>Fills from (x1, y1) up to, not including, (x2, y2); the corners may come in any order.</summary>
        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            FillRectangle(bmp, x1, y1, x2, y2, color, false);
        }

        public static unsafe void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color, bool doAlphaBlend)
        {
            int pixel = ToPixel(color);
            using (bmp.GetBitmapContext())
            {
                int* p = Pixels(bmp);
                int w = bmp.PixelWidth, h = bmp.PixelHeight;
                int left = Math.Max(0, Math.Min(x1, x2)), right = Math.Min(w, Math.Max(x1, x2));
                int top = Math.Max(0, Math.Min(y1, y2)), bottom = Math.Min(h, Math.Max(y1, y2));
                for (int y = top; y < bottom; y++)
                {
                    for (int x = left; x < right; x++)
                    {
                        p[y * w + x] = doAlphaBlend ? Over(pixel, p[y * w + x]) : pixel;
                    }
                }
            }
        }

        /// <summary>The same fill with the colour packed as an ARGB int.</summary>
        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color)
        {
            FillRectangle(bmp, x1, y1, x2, y2, color, false);
        }

        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color, bool doAlphaBlend)
        {
            var c = Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);
            FillRectangle(bmp, x1, y1, x2, y2, c, doAlphaBlend);
        }

        /// <summary>A one-pixel line from (x1, y1) to (x2, y2), both ends included (Bresenham).</summary>
        public static unsafe void DrawLine(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            int pixel = ToPixel(color);
            using (bmp.GetBitmapContext())
            {
                int* p = Pixels(bmp);
                int w = bmp.PixelWidth, h = bmp.PixelHeight;
                int dx = Math.Abs(x2 - x1), sx = x1 < x2 ? 1 : -1;
                int dy = -Math.Abs(y2 - y1), sy = y1 < y2 ? 1 : -1;
                int err = dx + dy, x = x1, y = y1;
                while (true)
                {
                    if (x >= 0 && y >= 0 && x < w && y < h)
                    {
                        p[y * w + x] = pixel;
                    }

                    if (x == x2 && y == y2)
                    {
                        break;
                    }

                    int e2 = 2 * err;
                    if (e2 >= dy)
                    {
                        err += dy;
                        x += sx;
                    }

                    if (e2 <= dx)
                    {
                        err += dx;
                        y += sy;
                    }
                }
            }
        }

        /// <summary>
        /// An anti-aliased line (Xiaolin Wu): each step covers the two pixels nearest the ideal line,
        /// blended by how close each lies to it. Thicker strokes repeat the line beside itself.
        /// </summary>
        public static void DrawLineAa(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color, int strokeThickness)
        {
            using (bmp.GetBitmapContext())
            {

                bool steep = Math.Abs(y2 - y1) > Math.Abs(x2 - x1);
                for (int t = 0; t < Math.Max(1, strokeThickness); t++)
                {
                    int ax = x1, ay = y1, bx = x2, by = y2;
                    if (steep)
                    {
                        ax += t;
                        bx += t;
                        (ax, ay) = (ay, ax);
                        (bx, by) = (by, bx);
                    }
                    else
                    {
                        ay += t;
                        by += t;
                    }

                    if (ax > bx)
                    {
                        (ax, bx) = (bx, ax);
                        (ay, by) = (by, ay);
                    }

                    double gradient = bx == ax ? 1 : (by - ay) / (double)(bx - ax);
                    double yf = ay;
                    for (int x = ax; x <= bx; x++, yf += gradient)
                    {
                        int yi = (int)Math.Floor(yf);
                        double frac = yf - yi;
                        if (steep)
                        {
                            Plot(bmp, yi, x, color, 1 - frac);
                            Plot(bmp, yi + 1, x, color, frac);
                        }
                        else
                        {
                            Plot(bmp, x, yi, color, 1 - frac);
                            Plot(bmp, x, yi + 1, color, frac);
                        }
                    }
                }
            }
        }

        private static unsafe void Plot(WriteableBitmap bmp, int x, int y, Color color, double coverage)
        {
            if (x >= 0 && y >= 0 && x < bmp.PixelWidth && y < bmp.PixelHeight && coverage > 0)
            {
                int* p = Pixels(bmp) + y * bmp.PixelWidth + x;
                *p = Over(ToPixel(Color.FromArgb((byte)(color.A * Math.Min(1, coverage)), color.R, color.G, color.B)), *p);
            }
        }

        public static void Blit(this WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect)
        {
            Blit(bmp, destRect, source, sourceRect, BlendMode.Alpha);
        }

        /// <summary>Copies the source rectangle into the destination rectangle, scaled to fit (nearest pixel).</summary>
        public static unsafe void Blit(this WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect, BlendMode blendMode)
        {
            WriteableBitmap src = source.Format == PixelFormats.Pbgra32 ? source : new WriteableBitmap(new FormatConvertedBitmap(source, PixelFormats.Pbgra32, null, 0));
            int sw = src.PixelWidth, sh = src.PixelHeight;
            int[] sp = new int[sw * sh];
            src.CopyPixels(sp, sw * 4, 0);
            using (bmp.GetBitmapContext())
            {
                int* p = Pixels(bmp);
                int w = bmp.PixelWidth, h = bmp.PixelHeight;
                int dx0 = (int)destRect.X, dy0 = (int)destRect.Y, dw = (int)destRect.Width, dh = (int)destRect.Height;
                for (int y = 0; y < dh; y++)
                {
                    int ty = dy0 + y;
                    int syy = (int)(sourceRect.Y + y * sourceRect.Height / dh);
                    if (ty < 0 || ty >= h || syy < 0 || syy >= sh)
                    {
                        continue;
                    }

                    for (int x = 0; x < dw; x++)
                    {
                        int tx = dx0 + x;
                        int sxx = (int)(sourceRect.X + x * sourceRect.Width / dw);
                        if (tx < 0 || tx >= w || sxx < 0 || sxx >= sw)
                        {
                            continue;
                        }

                        int s = sp[syy * sw + sxx];
                        p[ty * w + tx] = blendMode == BlendMode.Alpha ? Over(s, p[ty * w + tx]) : s;
                    }
                }
            }
        }

        /// <summary>The pixels as bytes, four a pixel (BGRA, premultiplied), row by row.</summary>
        public static byte[] ToByteArray(this WriteableBitmap bmp)
        {
            byte[] bytes = new byte[bmp.PixelWidth * bmp.PixelHeight * 4];
            bmp.CopyPixels(bytes, bmp.PixelWidth * 4, 0);
            return bytes;
        }

        /// <summary>Writes bytes laid out as ToByteArray gives them back into the pixels; extra bytes are ignored.</summary>
        public static WriteableBitmap FromByteArray(this WriteableBitmap bmp, byte[] buffer)
        {
            using (bmp.GetBitmapContext())
            {
                Marshal.Copy(buffer, 0, bmp.BackBuffer, Math.Min(buffer.Length, bmp.PixelWidth * bmp.PixelHeight * 4));
            }

            return bmp;
        }
    }
}
