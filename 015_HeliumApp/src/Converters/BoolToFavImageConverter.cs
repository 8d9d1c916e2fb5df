/*
 * Maps a favourite flag to a favourite or not-favourite icon in a theme-dependent folder. Each
 * distinct pack URI is loaded once, and the frozen bitmap is reused from a cache shared by all
 * instances.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Models;

namespace Helium.App.Converters;
public class BoolToFavImageConverter : IValueConverter
{
    // Cache frozen BitmapImage instances per (isFav, theme) to avoid creating a new image per call
    private static readonly ConcurrentDictionary<string, ImageSource> Cache = new();

    public string LightFolder { get; set; } = "Images";
    public string DarkFolder { get; set; } = "ImagesDark";
    public string FavFile { get; set; } = "isfavr.png";
    public string NotFavFile { get; set; } = "isnfav.png";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or any non-bool value counts as not favourite.
        bool isFav = value is bool b && b;
        bool lightTheme = HeliumGlobal.Instance.UseLightTheme;

        string folder = lightTheme ? DarkFolder : LightFolder;
        string file = isFav ? FavFile : NotFavFile;
        string uri = $"pack://application:,,,/{folder}/{file}";

        return Cache.GetOrAdd(uri, LoadFrozenBitmap);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Updates coming from the target are ignored, so the source stays unchanged.
        return Binding.DoNothing;
    }

    private static ImageSource LoadFrozenBitmap(string uri)
    {
        var bmp = new BitmapImage();
        bmp.BeginInit();
        bmp.CacheOption = BitmapCacheOption.OnLoad; // Load entire stream so we can decode and release
        bmp.UriSource = new Uri(uri, UriKind.Absolute);
        bmp.EndInit();
        // Freezing lets the shared image be used from any thread.
        if (bmp.CanFreeze)
        {
            bmp.Freeze();
        }
        return bmp;
    }
}
