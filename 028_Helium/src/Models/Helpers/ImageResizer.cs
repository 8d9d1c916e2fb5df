/*
 * Produces JPEG thumbnails from image files in one of two ways: fitted inside a box with the
 * aspect ratio kept, or scaled to fill the box and then center-cropped. Both methods first read
 * the source pixel size, then decode the file directly at the computed size and encode the result
 * at quality 70. If opening or decoding fails, a fallback picture is copied to the output path
 * instead. It comes from the application's Images or ImagesDark folder, chosen by the light-theme
 * setting. Errors while cropping or writing the JPEG are swallowed, so the output file may
 * afterwards be missing or incomplete.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces;
using Size = System.Windows.Size;

namespace Helium.Models.Helpers
{
    public class ImageResizer : IImageResizer
    {
        #region ResizeValues enum

        /// <summary>
        /// Records which dimension drove the scale in ResizeImageCropped, and therefore along which
        /// axis the crop is centered. None means the fitted size already covered the box.
        /// </summary>
        internal enum ResizeValues
        {
            None,
            UseWidth,
            UseHeight,
        }

        #endregion

        /// <summary>
        /// JPEG quality level passed to the encoder, on its 1 to 100 scale.
        /// </summary>
        private const int QUALITY = 70;

        public void ResizeImage(string inputPath, string outputPath, int width, int height, string fallbackImage)
        {
            var useFallback = false;
            var bi = new BitmapImage();
            try
            {
                // Opening the file first sends a missing or unreadable file into the fallback
                // path; FileShare.ReadWrite allows other open handles on the same file.
                using (var stream = new FileStream(inputPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // original image
                    var sizeImg = new BitmapImage();
                    // A separate image is loaded by URI only to read the original pixel
                    // dimensions.
                    sizeImg.BeginInit();
                    sizeImg.CacheOption = BitmapCacheOption.None;
                    sizeImg.UriSource = new Uri(inputPath, UriKind.Absolute);
                    sizeImg.EndInit();

                    // original image size
                    int imageWidth = sizeImg.PixelWidth;
                    int imageHeight = sizeImg.PixelHeight;

                    // maximum size that should be resized
                    var maxSize = new Size(width, height);

                    // compute output image size
                    var widthRatio = (double) maxSize.Width / imageWidth;
                    var heightRatio = (double) maxSize.Height / imageHeight;
                    // The smaller ratio fits the image inside the box and keeps its aspect. For
                    // example, 1000×500 into 200×200 gives ratios 0.2 and 0.4, so 0.2 is used and
                    // the output is 200×100. Smaller images are scaled up the same way.
                    var ratio = Math.Min(heightRatio, widthRatio);

                    int thumbnailWidth = (Int32) (imageWidth*ratio);
                    int thumbnailHeight = (Int32) (imageHeight*ratio);

                    // resize the image with the `DecodePixelWidth` parameter
                    bi.BeginInit();
                    bi.DecodePixelWidth = thumbnailWidth;
                    bi.DecodePixelHeight = thumbnailHeight;
                    // OnLoad decodes the whole image during EndInit, which is needed because the
                    // stream is closed when the using block ends.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.StreamSource = stream;
                    bi.EndInit();
                }
            }
            catch (Exception)
            {
                // Any existing output file is overwritten; if the fallback copy itself fails, that
                // exception leaves the method.
                string path = "Images";
                if (HeliumGlobal.Instance.UseLightTheme) path = "ImagesDark";
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                file = Path.Combine(file, fallbackImage);
                File.Copy(file, outputPath, true);
                useFallback = true;
            }

            if (useFallback) return;

            // save output file to disk
            var encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = QUALITY;
            encoder.Frames.Add(BitmapFrame.Create(bi));
            try
            {
                // FileMode.Create truncates any existing output file.
                using (
                        var outStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite,
                                                       FileShare.ReadWrite))
                {
                    encoder.Save(outStream);
                }
            }
            catch (Exception)
            {
            }
        }

        public void ResizeImageCropped(string inputPath, string outputPath, int width, int height, string fallbackImage)
        {
            // Writing over the source is refused outright: nothing is written, not even the
            // fallback.
            if (inputPath.Equals(outputPath, StringComparison.InvariantCultureIgnoreCase)) return;

            var useFallback = false;
            var bi = new BitmapImage();
            var corpValues = ResizeValues.None;
            var cropRect = Int32Rect.Empty;
            try
            {
                using (var stream = new FileStream(inputPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // original image
                    var sizeImg = new BitmapImage();
                    sizeImg.BeginInit();
                    sizeImg.CacheOption = BitmapCacheOption.None;
                    sizeImg.UriSource = new Uri(inputPath, UriKind.Absolute);
                    sizeImg.EndInit();

                    // original image size
                    int imageWidth = sizeImg.PixelWidth;
                    int imageHeight = sizeImg.PixelHeight;

                    // maximum size that should be resized
                    var maxSize = new Size(width, height);

                    // compute output image size
                    var widthRatio = (double) maxSize.Width/imageWidth;
                    var heightRatio = (double) maxSize.Height/imageHeight;
                    var ratio = Math.Min(heightRatio, widthRatio);

                    var thumbnailWidth = (Int32) (imageWidth*ratio);
                    var thumbnailHeight = (Int32) (imageHeight*ratio);

                    // what should we use as reference?
                    if (thumbnailHeight < height)
                    {
                        thumbnailWidth = (Int32) (imageWidth*heightRatio);
                        thumbnailHeight = (Int32) (imageHeight*heightRatio);
                        corpValues = ResizeValues.UseHeight;
                    }
                    else if (thumbnailWidth < width)
                    {
                        // When only the width falls short, scale by width instead so the width is
                        // filled and the height overflows.
                        thumbnailWidth = (Int32) (imageWidth*widthRatio);
                        thumbnailHeight = (Int32) (imageHeight*widthRatio);
                        corpValues = ResizeValues.UseWidth;
                    }

                    // The int casts can truncate a dimension below the target. Raising both to at
                    // least the box size keeps the width × height crop inside the decoded bitmap.
                    if (thumbnailHeight < height) thumbnailHeight = height;
                    if (thumbnailWidth < width) thumbnailWidth = width;

                    // resize the image with the `DecodePixelWidth` parameter
                    bi.BeginInit();
                    bi.DecodePixelWidth = thumbnailWidth;
                    bi.DecodePixelHeight = thumbnailHeight;
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.StreamSource = stream;
                    bi.EndInit();

                    // cropping start
                    if (corpValues == ResizeValues.UseHeight)
                    {
                        // Center horizontally: for the 400×200 example, startX is (400 − 200) / 2
                        // = 100, which gives the rectangle 100,0,200,200.
                        var startX = (thumbnailWidth - width)/2;
                        cropRect = new Int32Rect(startX, 0, width, height);
                    }
                    else if (corpValues == ResizeValues.UseWidth)
                    {
                        // Center vertically by the same rule when the width drove the scale.
                        var startY = (thumbnailHeight - height)/2;
                        cropRect = new Int32Rect(0, startY, width, height);
                    }
                    else
                    {
                        // When the fitted size already covered the box, the crop starts at the
                        // top-left corner.
                        cropRect = new Int32Rect(0, 0, width, height);
                    }

                    // cropping end
                }
            }
            catch (Exception)
            {
                string path = "Images";
                if (HeliumGlobal.Instance.UseLightTheme) path = "ImagesDark";
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                file = Path.Combine(file, fallbackImage);
                File.Copy(file, outputPath, true);
                useFallback = true;
            }

            if (useFallback) return;

            try
            {
                // save output file to disk
                var encoder = new JpegBitmapEncoder();
                // Creating the cropped bitmap happens inside the try, so a failure there is
                // swallowed along with any encoding or writing error.
                var croppedBitmap = new CroppedBitmap(bi, cropRect);
                encoder.QualityLevel = QUALITY;
                encoder.Frames.Add(BitmapFrame.Create(croppedBitmap));

                using (
                        var outStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite,
                                                       FileShare.ReadWrite))
                {
                    encoder.Save(outStream);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
