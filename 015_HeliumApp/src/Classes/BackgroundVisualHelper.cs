/*
 * Builds the WPF brushes and effects used to paint picture backgrounds, blurred header banners and
 * drop shadows. GetBackgroundBrush takes an image path and a target size: the size comes from a
 * border, the main window or explicit overrides. It decodes the image at that width into an Image
 * and wraps the Image in a VisualBrush. The brush is then placed according to the chosen
 * BackgroundPictureModes value. Both header methods read their blur and opacity from
 * HeliumGlobal.Instance. The two effect properties build a fresh DropShadowEffect on every read.
 */
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using Size = System.Windows.Size;

namespace Helium.App.Classes
{
    public static class BackgroundVisualHelper
    {
        /// <summary>
        /// This function returns a background visual based upon original image, fallback image, class and the background picture options.
        /// </summary>
        /// <param name="originalImage">Your image</param>
        /// <param name="fallbackImage">The fallback image</param>
        /// <param name="innerBorder">A border (tab content) which will be used to determine size of background</param>
        /// <param name="options">Background image options</param>
        /// <param name="customHeight">use a custom height</param>
        /// <param name="customWidth">use a custom width</param>
        public static VisualBrush GetBackgroundBrush(string originalImage, string fallbackImage, Border innerBorder,
            BackgroundPictureOptions options, double customHeight = 0, double customWidth = 0)
        {
            // Any exception in the block, such as a fallback path that is not absolute and so
            // fails in the Uri constructor, makes the method return null. Callers must therefore
            // handle both null and an empty brush.
            try
            {
                var mainWindow = Application.Current.MainWindow;
                // Without a main window the window-based size fallbacks below cannot be computed,
                // so an empty brush with no visual is returned instead.
                if (mainWindow == null) return new VisualBrush();

                var image = new Image();

                // Check if the image exists else use fallbackimage
                string imageCorrect = originalImage;
                // Only the original path is checked; the fallback path is used as given.
                if (!File.Exists(imageCorrect)) imageCorrect = fallbackImage;

                var visualHeight = innerBorder.ActualHeight;

                // A border that has not been laid out yet reports 0, so the size is estimated from
                // the window minus a fixed allowance; a window shorter than 220.65 yields a
                // negative height.
                if (visualHeight <= 0)
                    visualHeight = mainWindow.ActualHeight - 220.65;

                // A positive custom size wins over both the measured and the estimated value; 0 or
                // less means no override.
                if (customHeight > 0)
                {
                    visualHeight = customHeight;
                }

                var visualWidth = innerBorder.ActualWidth;
                if (visualWidth <= 0)
                    visualWidth = mainWindow.ActualWidth - 82;

                if (customWidth > 0)
                {
                    visualWidth = customWidth;
                }

                // IgnoreImageCache forces a fresh read from disk, OnLoad reads the whole file
                // during EndInit, and decoding at the target width keeps memory proportional to
                // what is shown; the Max guard keeps the decode width at least 1.
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.DecodePixelWidth = (int)Math.Max(visualWidth, 1);
                bitmap.UriSource = new Uri(imageCorrect);
                bitmap.EndInit();
                // Freezing makes the bitmap read-only, so it can be shared by the brush and used
                // across threads.
                bitmap.Freeze();
                image.Source = bitmap;


                var visualBrush = new VisualBrush();

                // The height-to-width ratio drives the vertical offsets. For example, height 600
                // and width 1000 give 0.6, so ratio becomes 0.4, tallRatio keeps 0.6, and ratio is
                // then halved to 0.2. Because tallRatio equals visualHeight / visualWidth, it is
                // negative only when one of the two sizes came out negative.
                var ratio = visualHeight / visualWidth;
                ratio = (1 - ratio);
                var tallRatio = (1 - ratio);

                ratio = ratio / 2;

                // FillTop
                if (options.PictureOptions == BackgroundPictureModes.FillTop)
                {
                    visualBrush.Stretch = Stretch.UniformToFill;
                    visualBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                    // FillTop moves the viewbox up by the full ratio (-0.2 in the example above).
                    // FillAboveCenter uses a third of it (-0.067), FillBelowCenter uses +0.067 and
                    // FillBottom uses +0.2.
                    ratio = -ratio;
                    // With a negative size the offset is zeroed and the image shows unshifted, the
                    // same as FillCenter.
                    if (tallRatio < 0) ratio = 0;
                    visualBrush.Viewbox = new Rect(0, ratio, 1, 1);
                }

                // FillAboveCenter
                if (options.PictureOptions == BackgroundPictureModes.FillAboveCenter)
                {
                    visualBrush.Stretch = Stretch.UniformToFill;
                    visualBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                    // A third of the half ratio, negated, gives a small upward shift; a mode that
                    // matches neither branch of this chain leaves the brush unchanged here.
                    var tempratio = ratio / 3;
                    tempratio = -tempratio;
                    if (tallRatio < 0) tempratio = 0;
                    visualBrush.Viewbox = new Rect(0, tempratio, 1, 1);
                }
                else if (options.PictureOptions == BackgroundPictureModes.FillCenter)
                {
                    visualBrush.Stretch = Stretch.UniformToFill;
                    visualBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                    visualBrush.Viewbox = new Rect(0, 0, 1, 1);
                }
                // This starts a separate if chain. The mode has one value, so only one block
                // across all chains takes effect, and the later chains cannot undo an earlier
                // match.
                if (options.PictureOptions == BackgroundPictureModes.FillBelowCenter)
                {
                    visualBrush.Stretch = Stretch.UniformToFill;
                    visualBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                    var tempratio = ratio / 3;
                    if (tallRatio < 0) tempratio = 0;
                    visualBrush.Viewbox = new Rect(0, tempratio, 1, 1);
                }
                else if (options.PictureOptions == BackgroundPictureModes.FillBottom)
                {
                    visualBrush.Stretch = Stretch.UniformToFill;
                    visualBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                    if (tallRatio < 0) ratio = 0;
                    visualBrush.Viewbox = new Rect(0, ratio, 1, 1);
                }
                else if (options.PictureOptions == BackgroundPictureModes.Center)
                {
                    // Uniform fits the whole image inside the area without cropping, leaving empty
                    // bands where the aspect ratios differ.
                    visualBrush.Stretch = Stretch.Uniform;
                }
                else if (options.PictureOptions == BackgroundPictureModes.TileByXy)
                {
                    visualBrush.TileMode = TileMode.Tile;
                    visualBrush.ViewportUnits = BrushMappingMode.Absolute;
                    // Tiles repeat at the bitmap's own size, which already reflects the decode
                    // width set above.
                    visualBrush.Viewport = new Rect(0, 0, image.Source.Width, image.Source.Height);
                }
                else if (options.PictureOptions == BackgroundPictureModes.TileByX)
                {
                    visualBrush.TileMode = TileMode.Tile;
                    visualBrush.ViewportUnits = BrushMappingMode.Absolute;
                    // Square tiles with the area's height as their side, so one tile fills the
                    // height and the tiles repeat across the width.
                    visualBrush.Viewport = new Rect(0, 0, visualHeight, visualHeight);
                }
                else if (options.PictureOptions == BackgroundPictureModes.TileHalf)
                {
                    visualBrush.TileMode = TileMode.Tile;
                    visualBrush.ViewportUnits = BrushMappingMode.Absolute;
                    var widthDevide = visualWidth / 2;
                    // Square tiles half the area's width. A width of exactly 0 would give
                    // zero-sized tiles, so a 600-unit tile is used instead.
                    if (widthDevide == 0) widthDevide = 600;

                    visualBrush.Viewport = new Rect(0, 0, widthDevide, widthDevide);
                }



                // A blur of 0 or less adds no effect; otherwise the options value is used as a
                // Gaussian blur radius on the image, not on the brush.
                if (options.Blur > 0)
                {
                    image.Effect = new BlurEffect();
                    image.Effect = new BlurEffect
                    {
                        Radius = options.Blur,
                        RenderingBias = RenderingBias.Performance,
                        KernelType = KernelType.Gaussian
                    };
                }

                visualBrush.Visual = image;
                visualBrush.Opacity = options.Opacity;

                // A brush whose visual cannot be frozen is returned unfrozen and stays bound to
                // the thread that created it.
                if (visualBrush.CanFreeze)
                    visualBrush.Freeze();

                return visualBrush;
            }
            catch { return null; }
        }

        /// <summary>
        /// Generate top header image
        /// </summary>
        public static VisualBrush GenerateTopHeader(string sourceImage, Grid target)
        {
            Image image = new();

            // A missing file yields an empty brush rather than null. Failures after this point,
            // such as a relative path passed to the Uri constructor, are not caught here.
            if (!File.Exists(sourceImage)) return new VisualBrush();

            // The banner is drawn larger than its grid so the blurred edges fall outside the
            // visible area. For example, a 1000 by 300 grid with small thumbnails gives a 1248 by
            // 548 image; an unmeasured grid falls back to 1400 by 280 before the small-thumbnail
            // extra.
            double width = target.ActualWidth <= 0 ? 1400 : target.ActualWidth + 200;

            if (HeliumGlobal.Instance.ThumbnailSize == ThumbnailSize.Small)
                width += 48;

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.DecodePixelWidth = (int)Math.Max(width, 1);
            bitmap.UriSource = new Uri(sourceImage);
            bitmap.EndInit();
            bitmap.Freeze();
            image.Source = bitmap;

            image.Stretch = Stretch.UniformToFill;
            image.Width = width;

            image.Height = target.ActualHeight <= 0 ? 280 : target.ActualHeight + 200;

            if (HeliumGlobal.Instance.ThumbnailSize == ThumbnailSize.Small)
                image.Height += 48;

            image.Effect = new BlurEffect
            {
                Radius = HeliumGlobal.Instance.TopBlur,
                RenderingBias = RenderingBias.Performance,
                KernelType = KernelType.Gaussian
            };

            var brush = new VisualBrush();
            // The caching hint asks WPF to cache the brush's rendered content rather than
            // re-render the blurred visual on every frame.
            RenderOptions.SetCachingHint(brush, CachingHint.Cache);

            brush.Stretch = Stretch.UniformToFill;
            brush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
            // The viewbox starts 20 percent down the image's bounding box, so the upper part of
            // the picture is skipped in the header.
            brush.Viewbox = new Rect(0, 0.2, 1, 1);

            brush.Visual = image;
            brush.Opacity = HeliumGlobal.Instance.TopOpacity;

            if (brush.CanFreeze)
                brush.Freeze();

            return brush;
        }

        /// <summary>
        /// Generate top header image
        /// </summary>
        public static VisualBrush GenerateTopHeaderTheatreMode(string sourceImage, Grid target)
        {
            Image image = new();

            if (!File.Exists(sourceImage)) return new VisualBrush();

            // Same construction as GenerateTopHeader, but with a 192-unit margin, no
            // small-thumbnail enlargement and no vertical viewbox offset.
            double width = target.ActualWidth <= 0 ? 1400 : target.ActualWidth + 192;

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.DecodePixelWidth = (int)Math.Max(width, 1);
            bitmap.UriSource = new Uri(sourceImage);
            bitmap.EndInit();
            bitmap.Freeze();
            image.Source = bitmap;

            image.Stretch = Stretch.UniformToFill;
            image.Width = width;

            image.Height = target.ActualHeight <= 0 ? 280 : target.ActualHeight + 192;

            image.Effect = new BlurEffect
            {
                Radius = HeliumGlobal.Instance.TopBlur,
                RenderingBias = RenderingBias.Performance,
                KernelType = KernelType.Gaussian
            };

            var brush = new VisualBrush();
            RenderOptions.SetCachingHint(brush, CachingHint.Cache);

            brush.Stretch = Stretch.UniformToFill;
            brush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
            brush.Viewbox = new Rect(0, 0, 1, 1);

            brush.Visual = image;
            brush.Opacity = HeliumGlobal.Instance.TopOpacity;

            if (brush.CanFreeze)
                brush.Freeze();

            return brush;
        }

        #region Helper functions


        public static System.Windows.Media.Effects.Effect GetDropEffectTextualElements
        {
            get
            {


                // A new, unfrozen effect is created on every read, so callers never share or
                // mutate a common instance.
                var blurColor = StyleHelper.BlurColorEx;

                var blurRadiusResource = Application.Current.FindResource("BlurRadius");
                // The BlurRadius resource must hold a boxed double; a resource of any other type
                // fails this cast.
                double blurRadius = blurRadiusResource != null ? (double)blurRadiusResource : 0;

                // A shadow depth of 0 places the shadow directly behind the element, giving an
                // even glow instead of an offset shadow.
                var dropShadowEffect = new DropShadowEffect
                {
                    Color = blurColor,
                    BlurRadius = blurRadius,
                    ShadowDepth = 0,
                    RenderingBias = RenderingBias.Performance
                };
                return dropShadowEffect;
            }
        }

        public static System.Windows.Media.Effects.Effect GetDropEffectImageElements
        {
            get
            {
                var blurColor = StyleHelper.BlurColorEx;
                // Image elements use a fixed radius of 5 and ignore the BlurRadius resource that
                // the text effect reads.
                var dropShadowEffect = new DropShadowEffect
                {
                    Color = blurColor,
                    BlurRadius = 5,
                    ShadowDepth = 0,
                    RenderingBias = RenderingBias.Performance
                };
                return dropShadowEffect;
            }
        }

        #endregion
    }
}
