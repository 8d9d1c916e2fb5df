/*
 * Shows one of a fixed set of SVG icons through the SvgImage element declared in the XAML. The
 * SvgIconType dependency property picks the icon: both its change callback and the constructor
 * pass the value to AdjustImage, which maps it to a resource path inside the Helium.App assembly.
 * The constructor also tints the image to suit the global theme and dims it, and a later change of
 * Tint replaces that color through its callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Models;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for SvgIconUserControl.xaml
    /// </summary>
    public partial class SvgIconUserControl : UserControl
    {
        /// <summary>
        /// The metadata sets no default, so the default is default(SvgIconTypes). Assigning that
        /// same value raises no change, so the constructor loads the image for the default value.
        /// </summary>
        public static readonly DependencyProperty SvgIconTypeProperty = DependencyProperty.Register(
            nameof(SvgIconType), typeof(SvgIconTypes), typeof(SvgIconUserControl), new FrameworkPropertyMetadata(SvgIconTypePropertyChangedCallback));

        /// <summary>
        /// The default is default(Color), so the theme color chosen in the constructor stays until
        /// a different Tint is assigned, because only a real change runs the callback.
        /// </summary>
        public static readonly DependencyProperty TintProperty = DependencyProperty.Register(
            nameof(Tint), typeof(Color), typeof(SvgIconUserControl), new FrameworkPropertyMetadata(TintPropertyChangedCallback));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            nameof(Size), typeof(double), typeof(SvgIconUserControl), new FrameworkPropertyMetadata(SizePropertyChangedCallback));

        public SvgIconTypes SvgIconType
        {
            get => (SvgIconTypes)GetValue(SvgIconTypeProperty);
            set => SetValue(SvgIconTypeProperty, value);
        }

        public Color Tint
        {
            get => (Color)GetValue(TintProperty);
            set => SetValue(TintProperty, value);
        }

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value really changes; the constructor sets Source for the
        /// default value.
        /// </summary>
        private static void SvgIconTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with SvgIconUserControl as its
            // owner type.
            var sender = (SvgIconUserControl)d;
            var svgIconType = (SvgIconTypes)e.NewValue;

            sender.AdjustImage(svgIconType);
        }

        private static void TintPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = (SvgIconUserControl)d;
            var color = (Color)e.NewValue;

            // This replaces the theme color set in the constructor, while the opacity of 0.8 stays
            // as it was.
            sender.SvgImage.OverrideColor = color;
        }

        private static void SizePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public SvgIconUserControl()
        {
            // InitializeComponent creates SvgImage, so it must run before anything here touches
            // that element.
            InitializeComponent();
            // This reads the value the property has at this point, which is normally still the
            // default, since values written in a consumer's markup are applied only after the
            // constructor returns.
            AdjustImage(SvgIconType);

            // The theme is read once, so an icon built earlier keeps its color if UseLightTheme
            // changes later. It gets a dark color for the light theme and a light one otherwise.
            SvgImage.OverrideColor = HeliumGlobal.Instance.UseLightTheme ? Color.FromRgb(30, 30, 30) : Color.FromRgb(241, 241, 241);
            SvgImage.Opacity = 0.8;
        }

        private void AdjustImage(SvgIconTypes iconType)
        {
            // There is no default branch, so a value not listed here leaves Source as it was, for
            // example still showing the previous icon.
            switch (iconType)
            {
                case SvgIconTypes.Play:
                    // Each path is a component resource path inside the Helium.App assembly, so
                    // the SVG file must be included there under the svg folder.
                    SvgImage.Source = @"/Helium.App;component/svg/play-solid.svg";
                    break;
                case SvgIconTypes.Pause:
                    SvgImage.Source = @"/Helium.App;component/svg/pause-solid.svg";
                    break;
                case SvgIconTypes.Stop:
                    SvgImage.Source = @"/Helium.App;component/svg/stop-solid.svg";
                    break;
                case SvgIconTypes.Forward:
                    SvgImage.Source = @"/Helium.App;component/svg/forward.svg";
                    break;
                case SvgIconTypes.Rewind:
                    SvgImage.Source = @"/Helium.App;component/svg/backward.svg";
                    break;
                case SvgIconTypes.Next:
                    SvgImage.Source = @"/Helium.App;component/svg/step-forward-solid.svg";
                    break;
                case SvgIconTypes.Previous:
                    SvgImage.Source = @"/Helium.App;component/svg/step-backward-solid.svg";
                    break;
                case SvgIconTypes.Volume:
                    SvgImage.Source = @"/Helium.App;component/svg/volume-off-solid.svg";
                    break;
                case SvgIconTypes.Shuffle:
                    SvgImage.Source = @"/Helium.App;component/svg/shuffle-37.svg";
                    break;
                case SvgIconTypes.Repeat:
                    SvgImage.Source = @"/Helium.App;component/svg/repeat-41.svg";
                    break;
                case SvgIconTypes.Crossfade:
                    SvgImage.Source = @"/Helium.App;component/svg/xfade.svg";
                    break;
                case SvgIconTypes.Fire:
                    SvgImage.Source = @"/Helium.App;component/svg/fire.svg";
                    break;
                case SvgIconTypes.AutoQueue:
                    SvgImage.Source = @"/Helium.App;component/svg/low_priority.svg";
                    break;
            }
        }
    }
}
