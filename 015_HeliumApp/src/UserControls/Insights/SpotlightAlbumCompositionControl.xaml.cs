/*
 * Exposes three dependency properties for its XAML layout to bind against: a collection of image
 * strings and two strings for a fallback icon's name and style. The code-behind never reads them,
 * so the values reach the layout only through the dependency property system.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for SpotlightAlbumCompositionControl.xaml
    /// </summary>
    public partial class SpotlightAlbumCompositionControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Images is null until something sets it. Replacing the
        /// collection raises a property change, while edits to its contents raise only the
        /// collection's own notifications.
        /// </summary>
        public static readonly DependencyProperty ImagesProperty = DependencyProperty.Register(
        "Images",
        typeof(ObservableCollection<string>),
        typeof(SpotlightAlbumCompositionControl));

        /// <summary>
        /// XAML bindings set the dependency property directly and bypass this wrapper, so logic
        /// added to the setter would not run for them.
        /// </summary>
        public ObservableCollection<string> Images
        {
            get => (ObservableCollection<string>)GetValue(ImagesProperty);
            set => SetValue(ImagesProperty, value);
        }

        /// <summary>
        /// Defaults to "image" when never set; setting null stores null, while ClearValue restores
        /// the default.
        /// </summary>
        public static readonly DependencyProperty FallbackIconNameProperty =
        DependencyProperty.Register(
        "FallbackIconName",
        typeof(string),
        typeof(SpotlightAlbumCompositionControl),
        new PropertyMetadata("image"));

        public string FallbackIconName
        {
            get => (string)GetValue(FallbackIconNameProperty);
            set => SetValue(FallbackIconNameProperty, value);
        }

        /// <summary>
        /// Defaults to "Regular" and follows the same set and clear rules as FallbackIconName.
        /// </summary>
        public static readonly DependencyProperty FallbackIconStyleProperty =
        DependencyProperty.Register(
        "FallbackIconStyle",
        typeof(string),
        typeof(SpotlightAlbumCompositionControl),
        new PropertyMetadata("Regular"));

        public string FallbackIconStyle
        {
            get => (string)GetValue(FallbackIconStyleProperty);
            set => SetValue(FallbackIconStyleProperty, value);
        }

        public SpotlightAlbumCompositionControl()
        {
            InitializeComponent();
        }
    }
}
