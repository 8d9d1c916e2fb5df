/*
 * Turns an image file path into a frozen bitmap for WPF binding. When the value is null, not a
 * string, empty or not an existing file, it returns a placeholder path chosen by theme instead.
 * Conversion runs one way only.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;

namespace Helium.App.Converters
{
	public class TagEditorAlbumImageConverter : IValueConverter
	{
		public static string DefaultImage()
		{
			// Image folder depends on the user selected theme
			var imageFolder = HeliumGlobal.Instance.UseLightTheme ? "ImagesDark" : "Images";
			
			return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imageFolder), "no-album.jpg");
		}

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return DefaultImage();
			}

			if (value is string itemPath)
			{
				if (string.IsNullOrEmpty(itemPath))
				{
					return DefaultImage();
				}

				if (!File.Exists(itemPath))
				{
					return DefaultImage();
				}
			
				// If loading fails, the result is null, not the placeholder path.
				return CreateImage(itemPath);
			}

			return DefaultImage();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

		private BitmapImage? CreateImage(string filename)
		{
			try
			{
				var result = new BitmapImage();
				result.BeginInit();
				result.UriSource = new Uri(filename);
				// OnLoad reads the whole file during EndInit, so load errors are caught below and
				// the file is not kept open.
				result.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
				result.CacheOption = BitmapCacheOption.OnLoad;
				result.EndInit();

				// Freezing makes the bitmap read-only, so other threads can use it.
				if (result.CanFreeze)
				{
					result.Freeze();
				}

				ServiceLocator.Instance.Log.Debug("TagEditorAlbumImageConverter created picture from file " + filename);
				return result;
			}
			catch (Exception ex)
			{
				ServiceLocator.Instance.Log.Warning("TagEditorAlbumImageConverter could not create image from file: " + filename + ", " + ex.Message);
				return null;
			}
		}
	}
}
