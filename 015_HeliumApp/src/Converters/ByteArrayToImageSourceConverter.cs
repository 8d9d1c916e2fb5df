/*
 * Turns a bound non-empty byte array into a frozen WPF BitmapImage, and returns null for any other
 * value or for bytes that fail to decode; converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Helium.App.Converters
{
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is byte[] byteArray && byteArray.Length > 0)
            {
                try
                {
                    using var ms = new MemoryStream(byteArray);
                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the MemoryStream can be
                    // disposed by the using declaration when the method returns.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = ms;
                    image.EndInit();
                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that created it.
                    image.Freeze();
                    return image;
                }
                catch
                {
                    // Decode errors give null instead of throwing into the binding.
                    return null;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("One-way conversion only.");
        }
    }
}
