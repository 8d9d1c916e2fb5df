/*
 * Shows the theatre-mode layout: a clickable picture, a row of dots marking which picture is
 * shown, a lyrics view exposed to the owner, and a resizable right column. The owner pushes the
 * image and the dot state in through the public methods, and clicks on the picture come back out
 * through PlayerImageClicked. The control keeps no picture list or index of its own.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Helium.App.UserControls.RightSidebar;

namespace Helium.App.UserControls.Views
{
    public partial class NewTheatreModeUserControl : UserControl
    {
        public event EventHandler PlayerImageClicked;

        public Helium.App.UserControls.RightSidebar.LyricsViewUserControl LyricsControl => NewLyricsViewUserControl;

        public NewTheatreModeUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The content column takes the leftover space and the splitter gets 3 pixels. The min and
        /// max limits are cleared so the requested width is applied as given, without clamping.
        /// </summary>
        public void SetRightColumnWidth(double width)
        {
            NewContentCd.Width = new GridLength(1, GridUnitType.Star);
            NewSplitterCd.Width = new GridLength(3);
            NewRsbCd.MinWidth = 0;
            NewRsbCd.MaxWidth = double.PositiveInfinity;
            NewRsbCd.Width = new GridLength(width);
        }

        public double GetRightColumnWidth()
        {
            // Returns the column's GridLength.Value, which is a pixel width when the column holds
            // an absolute length such as the one SetRightColumnWidth sets.
            return NewRsbCd.Width.Value;
        }

        public void SetImage(BitmapImage source)
        {
            PlayerImage.Source = source;
        }

        /// <summary>
        /// The dots are rebuilt from scratch on every call, and 0 or 1 pictures show none. For
        /// example, count 3 with activeIndex 1 gives an ellipse, a rectangle and an ellipse. An
        /// activeIndex outside 0..count-1 leaves every dot inactive.
        /// </summary>
        public void SetPictureIndicators(int count, int activeIndex)
        {
            DotsItemsControl.Items.Clear();
            if (count <= 1) {
                return;
            }

            for (var i = 0; i < count; i++) {
                Shape dot = i == activeIndex
                    ? BuildActiveDot()
                    : BuildInactiveDot();

                DotsItemsControl.Items.Add(dot);
            }
        }

        /// <summary>
        /// The active dot is a 20x6 pill in opaque blue; a corner radius of 3, half the height,
        /// makes its ends fully round.
        /// </summary>
        private static Rectangle BuildActiveDot() {
            return new Rectangle {
                Width = 20,
                Height = 6,
                RadiusX = 3,
                RadiusY = 3,
                Fill = new SolidColorBrush(Color.FromArgb(255, 91, 164, 255)),
                Margin = new Thickness(3, 0, 3, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        /// <summary>
        /// An inactive dot is a 6-pixel translucent white circle with the same margin as the active
        /// dot, so the spacing stays even whichever dot is active.
        /// </summary>
        private static Ellipse BuildInactiveDot() {
            return new Ellipse {
                Width = 6,
                Height = 6,
                Fill = new SolidColorBrush(Color.FromArgb(85, 255, 255, 255)),
                Margin = new Thickness(3, 0, 3, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        private void PlayerImage_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Uses a null-conditional call, so a click does nothing when no handler is attached.
            PlayerImageClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
