/*
 * Supplies artist thumbnails without blocking. Decode answers at once with a fallback, a cached
 * picture or the default image, and queues a background decode for a file that is not yet cached.
 * DecodeCore then caches either a scaled, frozen bitmap or a blank entry, and calls back so the
 * artist's image is refreshed.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Converters
{
    internal static class ArtistImageDecoder
    {
        /// <summary>
        /// Returns any already-decoded stream source (cache or fallback) so no tile flashes for frames;
        /// decodes at thumbnail size only when needed, updates the cache, and notifies the artist.
        /// </summary>
        internal static ImageSource Decode(string filename, HeliumArtist artist)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                return DefaultImageProvider.GetDefaultImage(ImageCacheType.Artist);
            }

            var fallback = DefaultImageProvider.TryGetCachedFallback(filename);
            if (fallback != null)
            {
                return fallback;
            }

            var (hasValue, cached) = HeliumArtistPictureCache.TryGetValue(filename);
            if (hasValue)
            {
                // A cache entry whose stored image is null still counts as settled, so the default
                // image is shown and no new decode is started.
                return cached ?? DefaultImageProvider.GetDefaultImage(ImageCacheType.Artist);
            }

            // A task is started only when TryMarkPending succeeds; other calls for the same file
            // in the meantime just return the placeholder below.
            if (HeliumArtistPictureCache.TryMarkPending(filename))
            {
                int decodeWidth = (int)StyleHelper.ThumbnailWidth;
                System.Action onComplete = artist == null ? null : () =>
                {
                    Application.Current?.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // Reassigns ArtistImage to its current value on the UI dispatcher, so the
                        // property setter runs again on the UI thread after decoding finishes.
                        artist.ArtistImage = artist.ArtistImage;
                    }));
                };

                Task.Run(() => DecodeCore(filename, decodeWidth, onComplete));
            }

            return DefaultImageProvider.GetDefaultImage(ImageCacheType.Artist);
        }

        internal static void DecodeAndNotify(string filename, int decodeWidth, System.Action onComplete)
        {
            DecodeCore(filename, decodeWidth, onComplete);
        }

        private static void DecodeCore(string filename, int decodeWidth, System.Action onComplete)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    HeliumArtistPictureCache.SetBlank(filename);
                    return;
                }

                byte[] bytes = File.ReadAllBytes(filename);
                using (var ms = new MemoryStream(bytes))
                {
                    var decoder = BitmapDecoder.Create(ms, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                    var raw = decoder.Frames[0];
                    // Only images wider than decodeWidth are scaled, by the same factor on both
                    // axes: a 1200-pixel-wide image with decodeWidth 300 gets a factor of 0.25,
                    // which gives 300 pixels wide and a quarter of the height.
                    BitmapSource bitmap = (decodeWidth > 0 && raw.PixelWidth > decodeWidth)
                        ? new TransformedBitmap(raw, new ScaleTransform(decodeWidth / (double)raw.PixelWidth, decodeWidth / (double)raw.PixelWidth))
                        : raw;

                    // Freezing makes the bitmap usable from the UI thread even though it was built
                    // on a pool thread.
                    bitmap.Freeze();
                    HeliumArtistPictureCache.Add(filename, bitmap);
                }
            }
            catch
            {
                HeliumArtistPictureCache.SetBlank(filename);
            }
            finally
            {
                // The callback runs after a successful decode, a missing file and a failed decode
                // alike.
                onComplete?.Invoke();
            }
        }
    }
}
