using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Converters;

namespace Helium.App.Converters;

/// <summary>
/// A picture file path to its image (loaded at once, so the file can be replaced), for the label pictures of the
/// genre and year connection diagrams; a missing or unreadable file gives the default label picture.
/// </summary>
public class FilePathToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string path && path.Length > 0 && File.Exists(path))
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(path, UriKind.Absolute);
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                // An unreadable file shows the default picture, as a missing one does.
            }
        }

        return DefaultImageProvider.GetDefaultImage(ImageCacheType.Label) ?? DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException("Two way conversion is not supported.");
    }
}
