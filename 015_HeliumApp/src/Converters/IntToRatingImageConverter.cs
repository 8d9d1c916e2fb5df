/*
 * Maps a byte or int rating to a PNG resource inside the application package, choosing the folder
 * by theme. Each resulting pack URI is loaded once into a frozen bitmap and kept in a static cache
 * shared by all converter instances.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Models;
using Helium.App.Models.Helpers;

namespace Helium.App.Converters
{
    public class IntToRatingImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var rootFolder = HeliumGlobal.Instance.UseLightTheme ? DarkFolder : LightFolder;

            // Null and values of any other type count as 0.
            var v = 0;
            if (value is byte b) v = b;
            else if (value is int ival) v = ival;
            else v = 0;

            var formatted = TalrofenHelpers.DownsizeRating(v);

            // D4 pads the number to four digits, so if DownsizeRating returns 7 the file is
            // "a0007.png".
            var fileName = $"a{formatted:D4}.png";
            var uri = "pack://application:,,,/" + rootFolder + "/" + fileName;

            // GetOrAdd runs the loader only when the URI is not yet cached.
            return Cache.GetOrAdd(uri, LoadFrozenBitmap);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched when the target changes.
            return Binding.DoNothing;
        }

        /// <summary>
        /// The key includes the folder, so changed folder properties produce separate entries.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSource> Cache = new();

        private static ImageSource LoadFrozenBitmap(string uri)
        {
            var img = new BitmapImage();
            img.BeginInit();
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.UriSource = new Uri(uri, UriKind.Absolute);
            img.EndInit();
            // A frozen image can be shared across the threads that read the cache.
            if (img.CanFreeze)
                img.Freeze();
            return img;
        }

        public string LightFolder { get; set; } = "Images";
        public string DarkFolder { get; set; } = "ImagesDark";
    }
}
