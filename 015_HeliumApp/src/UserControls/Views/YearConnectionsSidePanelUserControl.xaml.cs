/*
 * Builds a WPF side panel in code for one year's connections. SetData clears ContentPanel, then
 * adds a year heading and one section per non-empty group: a colored dot with the group title,
 * above a wrap panel of rounded badges. YearConnectionColors maps each connection type to the
 * color that tints the dot and badges, and falls back to gray for unmapped types. Each badge
 * passes its item to OnItemClicked when pressed. That callback is read at click time, so the host
 * can assign it before or after SetData. Text colors come from the Telerik VisualStudio2013
 * palette.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views
{
    /// <summary>
    /// Side panel listing labels/artists/genres that contributed tracks to the
    /// currently open year card.
    /// </summary>
    public partial class YearConnectionsSidePanelUserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Expression-bodied, so the palette value is read each time a brush is built rather than
        /// cached once.
        /// </summary>
        private static System.Windows.Media.Color MarkerColor =>
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MarkerColor;

        private static System.Windows.Media.Color StrongColor =>
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.StrongColor;

        public YearConnectionsSidePanelUserControl()
        {
            InitializeComponent();
        }

        /// <summary>Fires when the user clicks a badge. Host owns the navigation.</summary>
        public System.Action<YearConnectionItem>? OnItemClicked { get; set; }

        /// <summary>
        /// Rebuild the panel for a year's worth of connections.
        /// </summary>
        public void SetData(int year, IReadOnlyList<YearConnectionGroup> groups)
        {
            // Clearing first means each call replaces the previous contents; with null or empty
            // groups the panel ends empty, without even the year header.
            ContentPanel.Children.Clear();

            if (groups == null || groups.Count == 0)
            {
                return;
            }

            ContentPanel.Children.Add(BuildHeader(year));

            foreach (YearConnectionGroup group in groups)
            {
                // Groups with a null or empty item list are skipped, so a year whose groups are
                // all empty shows only the year header.
                if (group.Items == null || group.Items.Count == 0)
                {
                    continue;
                }
                ContentPanel.Children.Add(BuildGroupSection(group));
            }
        }

        private static FrameworkElement BuildHeader(int year)
        {
            return new System.Windows.Controls.TextBlock
            {
                Text = year.ToString(),
                FontSize = 13,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush(MarkerColor),
                TextTrimming = TextTrimming.CharacterEllipsis,
                Margin = new Thickness(0, 0, 0, 14),
                TextWrapping= TextWrapping.Wrap
            };
        }

        private FrameworkElement BuildGroupSection(YearConnectionGroup group)
        {
            // The same color tints this group's dot and every badge built below; a connection type
            // missing from the map gets gray.
            Color groupColor = YearConnectionColors.For(group.ConnectionType);

            // Group header row: colored dot + title
            Ellipse dot = new Ellipse
            {
                Width = 8,
                Height = 8,
                Fill = new SolidColorBrush(groupColor),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 6, 0)
            };

            System.Windows.Controls.TextBlock titleBlock = new System.Windows.Controls.TextBlock
            {
                Text = group.Title,
                FontSize = 10,
                FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush(StrongColor),
                VerticalAlignment = VerticalAlignment.Center
            };

            System.Windows.Controls.StackPanel headerRow = new System.Windows.Controls.StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 6)
            };
            headerRow.Children.Add(dot);
            headerRow.Children.Add(titleBlock);

            System.Windows.Controls.WrapPanel badgesPanel = new System.Windows.Controls.WrapPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 12)
            };

            // Badges keep the group's item order, and the WrapPanel flows them left to right onto
            // new rows as width runs out.
            foreach (YearConnectionItem item in group.Items)
            {
                badgesPanel.Children.Add(BuildBadge(item, groupColor));
            }

            System.Windows.Controls.StackPanel section = new System.Windows.Controls.StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Children = { headerRow, badgesPanel }
            };

            return section;
        }

        private FrameworkElement BuildBadge(YearConnectionItem item, Color groupColor)
        {
            // Keeps the group's hue but sets alpha to 32 of 255 (about 12.5%) for the fill and 128
            // (about 50%) for the border; for example, a Genre group (0x27, 0xAE, 0x60) gets fill
            // #2027AE60 and border #8027AE60.
            Color bgColor = Color.FromArgb(32, groupColor.R, groupColor.G, groupColor.B);
            System.Windows.Media.SolidColorBrush borderBrush = new
                System.Windows.Media.SolidColorBrush(
                Color.FromArgb(128, groupColor.R, groupColor.G, groupColor.B));

            System.Windows.Controls.Border badgeBorder = new System.Windows.Controls.Border
            {
                CornerRadius = new CornerRadius(12),
                Background = new System.Windows.Media.SolidColorBrush(bgColor),
                BorderBrush = borderBrush, BorderThickness = new Thickness(1),
                Padding = new Thickness(10, 4, 10, 4),
                Margin = new Thickness(0, 0, 5, 5)
            };

            System.Windows.Controls.TextBlock text = new System.Windows.Controls.TextBlock
            {
                Text = item.DisplayName,
                FontSize = 11,
                FontWeight = FontWeights.Normal,
                Foreground = new System.Windows.Media.SolidColorBrush(MarkerColor),
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxWidth = 220
            };
            badgeBorder.Child = text;

            // Click handling: the host wires OnItemClicked.
            badgeBorder.Cursor = System.Windows.Input.Cursors.Hand;
            // Hover raises the fill alpha to 56, and MouseLeave restores the alpha-32 fill from
            // bgColor.
            badgeBorder.MouseEnter += (_, _) =>
            {
                badgeBorder.Background = new System.Windows.Media.SolidColorBrush(
                    Color.FromArgb(56, groupColor.R, groupColor.G, groupColor.B));
            };
            badgeBorder.MouseLeave += (_, _) =>
            {
                badgeBorder.Background = new System.Windows.Media.SolidColorBrush(bgColor);
            };
            // The local handler closes over this item, so each badge reports its own item rather
            // than a shared loop value.
            YearConnectionItem capturedItem = item;
            void OnBadgeMouseDown(object _, System.Windows.Input.MouseButtonEventArgs e)
            {
                // Marking the tunneling PreviewMouseLeftButtonDown as handled stops the press from
                // reaching later handlers on the route, including the bubbling
                // MouseLeftButtonDown. The callback fires on button press, not on release.
                e.Handled = true;
                OnItemClicked?.Invoke(capturedItem);
            }

            badgeBorder.PreviewMouseLeftButtonDown += OnBadgeMouseDown;

            // The tooltip shows the untrimmed name with the track count, because the badge text is
            // cut with an ellipsis past 220 pixels.
            System.Windows.Controls.ToolTipService.SetToolTip(badgeBorder,
                $"{item.DisplayName} · {item.TrackCount} tracks");

            return badgeBorder;
        }
    }

    /// <summary>
    /// Color palette + type mapping for the connection chart visualization.
    /// </summary>
    internal static class YearConnectionColors
    {
        /// <summary>
        /// Only Artist, Genre and Label have entries; any other YearConnectionType is drawn gray
        /// through For.
        /// </summary>
        public static readonly IReadOnlyDictionary<YearConnectionType, Color> Map = new Dictionary<YearConnectionType, Color>
        {
            { YearConnectionType.Artist, Color.FromRgb(0x9B, 0x59, 0xB6) },
            { YearConnectionType.Genre,  Color.FromRgb(0x27, 0xAE, 0x60) },
            { YearConnectionType.Label,  Color.FromRgb(0xE8, 0xA8, 0x38) },
        };

        public static Color For(YearConnectionType type) =>
            Map.TryGetValue(type, out Color c) ? c : Colors.Gray;
    }
}
