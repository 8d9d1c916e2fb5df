/*
 * Reads an image file and redraws it onto a white canvas, writing the result as JPEG either to a
 * file or to a memory stream. The file and stream overloads open the image and hand it to the
 * Image-based overload, which does the sizing. On the way, cropPictures is inverted into
 * preserveAspectRatio. With cropPictures false, the whole picture is centred with white margins.
 * With cropPictures true, the picture is drawn from the top-left corner, and whatever overflows to
 * the right or bottom is cut off.
 */
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace Helium.Dal.Helpers
{
    public class ImageHelpers
    {
        /// <summary>
        /// Forwards with the integer id as text, so the file name matches what the string overload
        /// builds.
        /// </summary>
        public static string ResizeImage(string sourceFile, string thumbsFile, string tempPath, string prefix, int id, bool cropPictures)
        {
            return ResizeImage(sourceFile, thumbsFile, tempPath, prefix, id.ToString(), cropPictures);
        }

        public static string ResizeImage(string sourceFile, string thumbsFile,string tempPath, string prefix, string id, bool cropPictures)
        {
            // tempPath is concatenated directly, so it must end with a directory separator; for
            // example "thumbs/", "album" and 42 give "thumbs/album_42.jpg".
            string newFile = string.Format("{0}{1}_{2}.jpg", tempPath, prefix, id);

            string imagetoOpen = thumbsFile;

            // The source file is used when it exists. Otherwise thumbsFile is opened, and a
            // missing thumbs file makes the FileStream constructor throw.
            if (!string.IsNullOrEmpty(sourceFile) && File.Exists(sourceFile)) imagetoOpen = sourceFile;

            using (var fs = new FileStream(imagetoOpen, FileMode.Open, FileAccess.Read))
            {
                // The file stream stays open around both images because an image from
                // Image.FromStream needs its stream for its whole lifetime. This output is always
                // 256 by 256.
                using (Image image = Image.FromStream(fs))
                
                using (Image output = ResizeImage(image, new Size(256, 256),!cropPictures))
                output.Save(newFile, ImageFormat.Jpeg);
            }

            return newFile;
        }

        /// <summary>
        /// Returns a new MemoryStream that the caller owns. After Save, its position sits at the
        /// end of the JPEG data, so a reader must rewind it before reading.
        /// </summary>
        public static Stream ResizeImage(string sourceFile, bool cropPictures, int width = 128, int height = 128) 
        {
            var ms= new MemoryStream();
            string imagetoOpen = sourceFile;
            
            using (var fs = new FileStream(imagetoOpen, FileMode.Open, FileAccess.Read))
            {
                using (Image image = Image.FromStream(fs))
                
                using (Image output = ResizeImage(image, new Size(width, height),!cropPictures))
                output.Save(ms, ImageFormat.Jpeg);
            }

            return ms;
        }

        /// <summary>
        /// Always returns a new bitmap of exactly the given size, white wherever the source does
        /// not cover it. The caller disposes it, as the overloads above do with using.
        /// </summary>
        public static Image ResizeImage(Image source, Size size, bool preserveAspectRatio = true)
        {
            if (preserveAspectRatio)
            {
                var originalWidth = source.Width;
                var originalHeight = source.Height;
                float percentWidth = ((float)size.Width / (float)originalWidth);
                float percentHeight = ((float)size.Height / (float)originalHeight);
                // The smaller of the two scale factors makes the whole image fit, and it enlarges
                // small images too. Example: 512x256 into 256x256 gives factors 0.5 and 1, so 0.5
                // is used, giving a 256x128 picture drawn at y = (256 - 128) / 2 = 64.
                float percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                int newWidth = (int)(originalWidth * percent);
                int newHeight = (int)(originalHeight * percent);
                Image newImage = new Bitmap(size.Width, size.Height);
                using (Graphics graphicsHandle = Graphics.FromImage(newImage))
                {
                    graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphicsHandle.Clear(Color.White);
                    
                    int startX = 0;
                    int startY = 0;
                    if (newWidth < size.Width)
                    {
                        startX = (size.Width - newWidth) / 2; //-- calculate to start at center of the image
                    }
                    if (newHeight < size.Height)
                    {
                        startY = (size.Height - newHeight) / 2; //-- calculate to start at center of the image
                    }

                    graphicsHandle.DrawImage(source, startX, startY, newWidth, newHeight);
                }
                return newImage;
            }
            
            else
            {
                int maxWidth = size.Width;
                int maxHeight = size.Height;

                int newwidth;
                int newheight;
                int originalWidth = source.Width;
                int originalHeight = source.Height;

                //If original image is either landscape or square (wider than high)...
                if (source.Width > maxWidth || source.Height > maxHeight)
                {
                    // For a source larger than the box on either side, the longer side is first
                    // set to the box, which leaves the other side short. The second pass below
                    // then rescales from the short side so the picture covers the whole box.
                    if (source.Width > source.Height)
                    {
                        newwidth = maxWidth;
                        float newheightx =
                            (float) (maxHeight*((float) originalHeight/(float) originalWidth));
                        newheight = (int) newheightx;
                    }
                    else
                    {
                        //if original image is portrait (higher than wide)
                        newheight = maxHeight;
                        float newwidthx =
                            (float) (maxWidth*((float) originalWidth/(float) originalHeight));
                        newwidth = (int) newwidthx;
                    }

                    //check the result for the second pass throug this logic
                    if (newheight < size.Height)
                    {
                        // Example: 512x256 into 256x256 first gives 256x128 and then 512x256, so
                        // only the left half shows once drawn at 0,0.
                        newheight = maxHeight;
                        float newwidthx =
                            (float) (maxWidth*((float) originalWidth/(float) originalHeight));
                        newwidth = (int) newwidthx;
                    }
                    else if (newwidth < size.Width)
                    {
                        // Reached for portrait sources: 256x512 first gives 128x256 and then
                        // 256x512, which keeps the top half.
                        newwidth = size.Width;
                        float newheightx =
                            (float) (size.Height*((float) source.Height/(float) source.Width));
                        newheight = (int) newheightx;
                    }
                }

                //if the original image is within the required sizes...
                else
                {
                    //if the original was square and equals image size, copy it
                    if (source.Width == source.Height && source.Width == size.Width)
                    {
                        newwidth = size.Width;
                        newheight = size.Height;
                    }
                    else
                    {
                        // Smaller sources are scaled so the shorter side matches the box and the
                        // longer side grows in proportion, so 100x200 into 256x256 becomes
                        // 256x512. A square that is not exactly the box size takes the full box
                        // size.
                        newwidth = size.Width;
                        newheight = size.Height;
                        //make sure the ratio for width/height is kept in first instance
                        //portrait
                        if (source.Width < source.Height)
                        {
                            newwidth = size.Width;
                            float newheightx = originalHeight*((float) size.Height/(float) source.Width);
                            newheight = (int) newheightx;
                        }
                        //landscape
                        else if (source.Height < source.Width)
                        {
                            newheight = size.Height;
                            float newwidthx = originalWidth*((float) size.Width/(float) source.Height);
                            newwidth = (int) newwidthx;
                        }
                    }
                }

                // Unlike the aspect-preserving branch, drawing starts at the top-left corner, so
                // anything beyond the canvas is cut off at the right and bottom.
                int startX = 0;
                int startY = 0;

                Image newImage = new Bitmap(size.Width, size.Height);
                using (Graphics graphicsHandle = Graphics.FromImage(newImage))
                {
                    graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphicsHandle.Clear(Color.White);
                    graphicsHandle.DrawImage(source, startX, startY, newwidth, newheight);
                }

                return newImage;
            }
        }
    }
}
