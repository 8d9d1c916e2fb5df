/*
 * A one-way WPF value converter that loads a string path or URI into a frozen BitmapImage.
 * Non-string or blank values get the default image chosen by FallbackType, and a failed load
 * returns UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Converters;

namespace Helium.App.Converters
{
    public class RemoteImageWithFallbackConverter : IValueConverter
    {
        public ImageCacheType FallbackType { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string filePath || string.IsNullOrWhiteSpace(filePath))
            {
                return DefaultImageProvider.GetDefaultImage(FallbackType);
            }

            try
            {
                // Create a BitmapImage directly from the URI
                var image = new BitmapImage();
                image.BeginInit();
                // Relative paths are rejected here by a throwing Uri constructor, so they end in
                // the catch block and return UnsetValue.
                image.UriSource = new Uri(filePath, UriKind.Absolute);
                // OnLoad reads the whole image into memory during EndInit, and freezing it
                // afterward lets the image be shared across threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.None;
                image.EndInit();

                // Freeze for performance
                if (image.CanFreeze)
                {
                    image.Freeze();
                }

                return image;
            }
            catch
            {
                // Let the binding use its fallback value in case of an error
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
