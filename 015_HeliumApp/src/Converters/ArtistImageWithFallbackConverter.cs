/*
 * Turns a file path into a frozen, fully loaded bitmap. It falls back to the default artist image
 * when the path is empty, the file is missing or loading fails, and returns UnsetValue for null
 * input.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Converters;

namespace Helium.App.Converters;
public class ArtistImageWithFallbackConverter : IValueConverter
{
    public object Convert(object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (value == null)
        {
            return DependencyProperty.UnsetValue;
        }

        if (!string.IsNullOrEmpty(value.ToString()))
        {
            string path = (string)value;
            if (File.Exists(path))
            {
                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(path, UriKind.Absolute);
                    // IgnoreImageCache bypasses WPF's image cache, which is keyed by URI, so a
                    // file replaced at the same path is read afresh.
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    // OnLoad decodes the whole image at EndInit and releases the file afterwards.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
                catch
                {
                }
            }
        }

        // If no default image is available, UnsetValue lets the binding use its own fallback
        // value.
        return DefaultImageProvider.GetDefaultImage(ImageCacheType.Artist) ?? DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException("Two way conversion is not supported.");
    }
}
