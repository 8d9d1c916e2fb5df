/*
 * Supplies placeholder bitmaps for artist, album and label images, loading each lazily from an
 * Images or ImagesDark folder under the application base directory. Each loaded image is kept in
 * its own static field, and a lock with a second null check keeps the first load from running
 * twice. When UseLightTheme is false, the image is recoloured by brightness into a gradient from
 * the theme's MainBg colour to its TelerikStrong colour. TryGetCachedFallback lets callers holding
 * a placeholder file path reuse the cached bitmap instead of reading the file again.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Models;

namespace Helium.App.Converters
{
    public static class DefaultImageProvider
    {
        /// <summary>
        /// Null until a load succeeds; afterwards it keeps that image for later calls.
        /// </summary>
        private static BitmapSource? _artistImage;
        private static BitmapSource? _albumImage;
        private static BitmapSource? _labelImage;

        private static readonly object Lock = new();

        /// <summary>
        /// Cache types other than the three listed return null without touching the disk.
        /// </summary>
        public static BitmapSource? GetDefaultImage(ImageCacheType imageCacheType) => imageCacheType switch
        {
            ImageCacheType.Artist => GetOrCreate(ref _artistImage, imageCacheType),
            ImageCacheType.Album => GetOrCreate(ref _albumImage, imageCacheType),
            ImageCacheType.Label => GetOrCreate(ref _labelImage, imageCacheType),
            _ => null
        };

        public static string GetDefaultImagePath(ImageCacheType imageCacheType)
        {
            // UseLightTheme true selects ImagesDark, so Album in the light theme resolves to
            // <base>/ImagesDark/no-album.jpg.
            var folder = HeliumGlobal.Instance.UseLightTheme ? "ImagesDark" : "Images";
            var localPath = GetDefaultImageFilename(imageCacheType);

            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, localPath);
        }

        private static BitmapSource? GetOrCreate(ref BitmapSource? field, ImageCacheType imageCacheType)
        {
            // Unlocked fast path; the check is repeated inside the lock because two threads can
            // both get past this one.
            if (field != null)
                return field;

            lock (Lock)
            {
                if (field != null)
                    return field;

                var path = GetDefaultImagePath(imageCacheType);
                // A missing file returns null and caches nothing, so a later call tries again.
                if (!File.Exists(path))
                    return null;

                try
                {
                    var raw = new BitmapImage();
                    raw.BeginInit();
                    raw.UriSource = new Uri(path, UriKind.Absolute);
                    raw.CacheOption = BitmapCacheOption.OnLoad;
                    raw.EndInit();
                    raw.Freeze();

                    if (!HeliumGlobal.Instance.UseLightTheme)
                    {
                        var theme = HeliumGlobal.Instance.ActiveTheme ?? ColorThemePalettes.DefaultDark;
                        var shadow = (
                            theme.MainBg.R,
                            theme.MainBg.G,
                            theme.MainBg.B);
                        // TelerikStrong's channels are cast to byte; without that colour a fixed
                        // bluish grey (120, 128, 160) is the highlight.
                        var highlight = theme.TelerikStrong.HasValue
                            ? ((byte)theme.TelerikStrong.Value.R, (byte)theme.TelerikStrong.Value.G,
                                (byte)theme.TelerikStrong.Value.B)
                            : ((byte)120, (byte)128, (byte)160);

                        // field refers to one of the static fields, so this assignment is what
                        // stores the cached image.
                        field = ApplyThemeTint(raw, shadow, highlight);
                    }
                    else
                    {
                        field = raw;
                    }

                    return field;
                }
                catch
                {
                    // Load or tint errors return null and leave the field empty.
                    return null;
                }
            }
        }

        private static BitmapSource ApplyThemeTint(
            BitmapImage source,
            (byte R, byte G, byte B) shadow,
            (byte R, byte G, byte B) highlight
        )
        {
            // Bgr32 gives a fixed four-byte layout (B, G, R, unused) whatever the source format,
            // which is why stride is width * 4.
            var formatted = new FormatConvertedBitmap(source, PixelFormats.Bgr32, null, 0);

            int width = formatted.PixelWidth;
            int height = formatted.PixelHeight;
            int stride = width * 4;

            var pixels = new byte[height * stride];
            formatted.CopyPixels(pixels, stride, 0);

            // Perceived brightness
            for (int i = 0; i < pixels.Length; i += 4)
            {
                byte b = pixels[i + 0];
                byte g = pixels[i + 1];
                byte r = pixels[i + 2];

                // The weights sum to 1, so luma runs from 0 for black to 1 for white, for example
                // about 0.502 for grey 128.
                float luma = (0.2126f * r + 0.7152f * g + 0.0722f * b) / 255f;

                // Dark pixels move toward the shadow colour and light ones toward the highlight;
                // the fourth byte is left unchanged.
                pixels[i + 0] = Lerp(shadow.B, highlight.B, luma); // B
                pixels[i + 1] = Lerp(shadow.G, highlight.G, luma); // G
                pixels[i + 2] = Lerp(shadow.R, highlight.R, luma); // R
            }

            // The source DPI is kept so the tinted image lays out at the same size as the
            // original.
            var result = new WriteableBitmap(
                width,
                height,
                source.DpiX,
                source.DpiY,
                PixelFormats.Bgr32,
                null
            );

            result.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, 0);
            result.Freeze();

            return result;
        }

        private static byte Lerp(byte from, byte to, float t)
        {
            // With from 20, to 120 and t 0.5 the result is 20 + 100 * 0.5 = 70; the cast truncates
            // fractions.
            t = Math.Clamp(t, 0f, 1f);
            return (byte)(from + (to - from) * t);
        }


        public static BitmapSource? TryGetCachedFallback(string path)
        {
            // Matches only the file name suffix, ignoring case, so "C:\x\NO-ALBUM.JPG" also
            // matches; any other path returns null.
            if (path.EndsWith("no-artist.jpg", StringComparison.OrdinalIgnoreCase))
                return GetDefaultImage(ImageCacheType.Artist);

            if (path.EndsWith("no-album.jpg", StringComparison.OrdinalIgnoreCase))
                return GetDefaultImage(ImageCacheType.Album);

            if (path.EndsWith("no-label.jpg", StringComparison.OrdinalIgnoreCase))
                return GetDefaultImage(ImageCacheType.Label);

            return null;
        }

        /// <summary>
        /// Any type other than Artist or Label gets the album file name.
        /// </summary>
        private static string GetDefaultImageFilename(ImageCacheType imageCacheType) => imageCacheType switch
        {
            ImageCacheType.Artist => "no-artist.jpg",
            ImageCacheType.Label => "no-label.jpg",
            _ => "no-album.jpg"
        };
    }
}
