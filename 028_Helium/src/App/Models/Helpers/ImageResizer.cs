/*
 * Scales an image file to a target box and saves it as JPEG. If reading or decoding fails, it
 * copies a fallback image to the destination instead. ResizeImage reads the whole input into
 * memory and decodes it once to learn its pixel size. It then picks new dimensions with one of the
 * two size calculators and decodes again from the same buffer at that size. A load failure ends
 * the call after the fallback copy, while a save failure is only logged.
 */
using Helium.Abstractions.Interfaces;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Helium.App.Models.Helpers
{
    public class ImageResizer : IImageResizer
    {
        private IImLog _log;
        /// <summary>
        /// JPEG quality passed to the encoder, on its 1 to 100 scale.
        /// </summary>
        private const int QUALITY = 70;

        /// <summary>
        /// Records which ratio the cropped calculation chose; ResizeImage discards this value.
        /// </summary>
        internal enum ResizeValues
        {
            None,
            UseWidth,
            UseHeight
        }

        public ImageResizer(IImLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Fits the image inside the box while keeping its aspect ratio, by taking the smaller of
        /// the two scale ratios. Size holds doubles, so the ratios are not truncated to integers.
        /// Example: 1000x500 into 200x200 gives ratios 0.2 and 0.4, so 0.2 is used and the result
        /// is 200x100.
        /// </summary>
        private static (int Width, int Height) CalculateNewSizeNotCropped(int originalWidth, int originalHeight, Size size)
        {
            var widthRatio = size.Width / originalWidth;
            var heightRatio = size.Height / originalHeight;
            var ratio = heightRatio < widthRatio ? heightRatio : widthRatio;
            var width = (int)(originalWidth * ratio);
            var height = (int)(originalHeight * ratio);

            return (width, height);
        }

        /// <summary>
        /// Starts from the fitting size. If that falls short of the box, it rescales with the
        /// height ratio, or else with the width ratio, so the result covers the box. Example:
        /// 1000x500 into 200x200 fits as 200x100; since 100 &lt; 200, the height ratio 0.4 gives
        /// 400x200.
        /// </summary>
        private static (int Width, int Height, ResizeValues ResizeValue) CalculateNewSizeCropped(int originalWidth, int originalHeight, Size size, int height, int width)
        {
            var widthRatio = size.Width / originalWidth;
            var heightRatio = size.Height / originalHeight;
            var ratio = heightRatio < widthRatio ? heightRatio : widthRatio;
            var neww = (int)(originalWidth * ratio);
            var newh = (int)(originalHeight * ratio);
            var resizeVals = ResizeValues.None;

            if (newh < height)
            {
                neww = (int)(originalWidth * heightRatio);
                newh = (int)(originalHeight * heightRatio);
                resizeVals = ResizeValues.UseHeight;
            }
            else if (neww < width)
            {
                neww = (int)(originalWidth * widthRatio);
                newh = (int)(originalHeight * widthRatio);
                resizeVals = ResizeValues.UseWidth;
            }

            // Raises any side still below the target up to the target, which covers the int casts
            // truncating a side below it.
            if (newh < height)
                newh = height;

            if (neww < width)
                neww = width;

            return (neww, newh, resizeVals);
        }

        public void ResizeImage(string inputPath, string outputPath, int width, int height, string fallbackImage, bool crop)
        {
            var mustReturn = false;
            var bi = new BitmapImage();

            try
            {
                // Buffering in memory lets the same bytes be decoded twice: once to measure and
                // once to scale.
                using var ms = new MemoryStream();
                using var inputStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                
                inputStream.CopyTo(ms);
                ms.Position = 0;

                var measure = new BitmapImage();
                measure.BeginInit();
                // OnLoad decodes fully during EndInit, so the pixel sizes can be read and Freeze
                // can succeed.
                measure.CacheOption = BitmapCacheOption.OnLoad;
                measure.StreamSource = ms;
                measure.EndInit();
                measure.Freeze();

                var sourceWidth = measure.PixelWidth;
                var sourceHeight = measure.PixelHeight;

                int newHeight, newWidth;
                var targetSize = new Size(width, height);

                if (!crop)
                {
                    (newWidth, newHeight) = CalculateNewSizeNotCropped(sourceWidth, sourceHeight, targetSize);
                }
                else
                {
                    (newWidth, newHeight, var _) = CalculateNewSizeCropped(sourceWidth, sourceHeight, targetSize, height, width);
                }

                // Rewinds, because the measuring decode read the buffer to its end.
                ms.Position = 0;
                bi.BeginInit();
                // Setting both decode sizes scales the image to exactly these dimensions, so any
                // change in aspect comes from the calculators.
                bi.DecodePixelWidth = newWidth;
                bi.DecodePixelHeight = newHeight;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;
                bi.EndInit();
                bi.Freeze();
            }
            catch (Exception ex)
            {
                // Both branches copy the fallback over the output and return. Only exception types
                // outside this list are logged. If the fallback copy itself fails, its exception
                // leaves the method.
                if (ex is COMException || ex is ArgumentException || ex is DirectoryNotFoundException || ex is UnauthorizedAccessException ||
                    ex is FileNotFoundException || ex is NotSupportedException || ex is IOException || ex is FileFormatException)
                {
                    File.Copy(fallbackImage, outputPath, overwrite: true);
                    mustReturn = true;
                }
                else
                {
                    _log.Warning($"Could not resize image: '{inputPath}'. Falling back to: '{fallbackImage}'. {ex.Message}");

                    File.Copy(fallbackImage, outputPath, overwrite: true);
                    mustReturn = true;
                }
            }

            if (mustReturn)
                return;

            // Reached only when loading succeeded, so bi holds a frozen decoded bitmap.
            var encoder = new JpegBitmapEncoder { QualityLevel = QUALITY };

            encoder.Frames.Add(BitmapFrame.Create(bi));

            // Save errors of every kind are logged and swallowed, so the caller is not told
            // whether the output was written.
            try
            {
                // FileMode.Create truncates any existing output file.
                using var outputStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                encoder.Save(outputStream);
            }
            catch (UnauthorizedAccessException exLocal2)
            {
                _log.Warning($"An unknown error occurred while caching image: '{inputPath}'. Destination: '{outputPath}'." + exLocal2.Message);
            }
            catch (IOException exLocal1)
            {
                _log.Warning($"An unknown error occurred while caching image: '{inputPath}'. Destination: '{outputPath}'." + exLocal1.Message);
            }
            catch (Exception exLocal)
            {
                _log.Warning($"An unknown error occurred while caching image: '{inputPath}'. Destination: '{outputPath}'." + exLocal.Message);
            }
        }
    }
}
