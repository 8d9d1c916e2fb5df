/*
 * Shows a release type as a coloured circle with a letter on it, driven by the integer ReleaseType
 * property. StyleComponent does all the styling: it picks a fill from a fixed colour table, gets a
 * display name from a helper, sets that name as the tooltip and draws its first character.
 * StyleComponent runs from the constructor and again from the property-changed callback on each
 * change. Ellipse and TextBlock are elements declared in the XAML, so styling must come after
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Helpers;
using ZalreLia.Abstractions.Types;

namespace Helium.App.UserControls
{
    public partial class ReleaseTypeRingUserControl : UserControl
    {
        /// <summary>
        /// The changed callback fires only when the value changes, so the constructor styles the
        /// control once for the default 0.
        /// </summary>
        public static readonly DependencyProperty ReleaseTypeProperty =
            DependencyProperty.Register(
                nameof(ReleaseType),
                typeof(int),
                typeof(ReleaseTypeRingUserControl),
                new FrameworkPropertyMetadata(ReleaseTypeProperty_PropertyChanged));

        public int ReleaseType
        {
            get => (int)GetValue(ReleaseTypeProperty);
            set => SetValue(ReleaseTypeProperty, value);
        }

        public ReleaseTypeRingUserControl()
        {
            InitializeComponent();
            StyleComponent();
        }

        /// <summary>
        /// The callback is static and shared by every instance; dobj is the control whose value
        /// changed, and the cast holds because the property is registered with this class as owner.
        /// </summary>
        private static void ReleaseTypeProperty_PropertyChanged(
            DependencyObject dobj,
            DependencyPropertyChangedEventArgs e)
        {
            ((ReleaseTypeRingUserControl)dobj).StyleComponent();
        }

        /// <summary>
        /// Each read builds a new brush, one colour per release type. Any other value falls back to
        /// dark red.
        /// </summary>
        private SolidColorBrush GetColor
        {
            // The cases step around a colour ring in order, for example Album (219, 68, 68) is
            // red, AudioBook (68, 219, 68) is green and Video (68, 219, 219) is cyan, ending back
            // near red with Custom5.
            get =>
                ReleaseType switch
                {
                    (int)ReleaseTypes.Album => new SolidColorBrush(Color.FromRgb(219, 68, 68)),
                    (int)ReleaseTypes.EP => new SolidColorBrush(Color.FromRgb(219, 113, 68)),
                    (int)ReleaseTypes.Compilation => new SolidColorBrush(Color.FromRgb(219, 159, 68)),
                    (int)ReleaseTypes.Maxi => new SolidColorBrush(Color.FromRgb(219, 204, 68)),
                    (int)ReleaseTypes.Soundtrack => new SolidColorBrush(Color.FromRgb(189, 219, 68)),
                    (int)ReleaseTypes.Anthology => new SolidColorBrush(Color.FromRgb(144, 219, 68)),
                    (int)ReleaseTypes.Sampler => new SolidColorBrush(Color.FromRgb(98, 219, 68)),
                    (int)ReleaseTypes.AudioBook => new SolidColorBrush(Color.FromRgb(68, 219, 68)),
                    (int)ReleaseTypes.LivePerformance => new SolidColorBrush(Color.FromRgb(68, 219, 129)),
                    (int)ReleaseTypes.SoundEffects => new SolidColorBrush(Color.FromRgb(68, 219, 174)),
                    (int)ReleaseTypes.Video => new SolidColorBrush(Color.FromRgb(68, 219, 219)),
                    (int)ReleaseTypes.DVD => new SolidColorBrush(Color.FromRgb(68, 174, 219)),
                    (int)ReleaseTypes.Digital => new SolidColorBrush(Color.FromRgb(68, 129, 219)),
                    (int)ReleaseTypes.Custom1 => new SolidColorBrush(Color.FromRgb(68, 83, 219)),
                    (int)ReleaseTypes.Bootleg => new SolidColorBrush(Color.FromRgb(98, 68, 219)),
                    (int)ReleaseTypes.Custom2 => new SolidColorBrush(Color.FromRgb(144, 68, 219)),
                    (int)ReleaseTypes.Custom3 => new SolidColorBrush(Color.FromRgb(189, 68, 219)),
                    (int)ReleaseTypes.Undefined => new SolidColorBrush(Color.FromRgb(219, 68, 204)),
                    (int)ReleaseTypes.Custom4 => new SolidColorBrush(Color.FromRgb(219, 68, 159)),
                    (int)ReleaseTypes.Custom5 => new SolidColorBrush(Color.FromRgb(219, 68, 113)),
                    _ => new SolidColorBrush(Colors.DarkRed)
                };
        }

        private void StyleComponent()
        {
            Ellipse.Fill = GetColor;

            // The int passes through byte before the enum cast, so outside 0 to 255 it wraps in an
            // unchecked context: 256 names type 0 here, while the colour switch above, matching
            // the full int, gives it dark red.
            var str = Helium.App.Models.Helpers.TalrofenHelpers.ReleaseTypeToString((ReleaseTypes)(byte)ReleaseType);

            ToolTip = str;
            // This needs a non-empty name from the helper, since Substring(0, 1) throws on an
            // empty string.
            TextBlock.Text = str.Substring(0, 1);
        }
    }
}
