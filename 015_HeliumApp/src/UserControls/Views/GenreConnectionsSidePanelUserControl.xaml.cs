/*
 * Builds the genre connections side panel in code from grouped connection data. SetData clears
 * ContentPanel, adds the genre title, then adds one section for each group that has items. Each
 * section pairs a header (a colored dot and the group title) with a wrapping row of rounded,
 * clickable badges. Section and badge colors come from GenreConnectionColors by connection type,
 * while title and badge text colors come from the Telerik palette. Clicking a badge passes its
 * item to OnItemClicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using static Telerik.Windows.Controls.VisualStudio2013Palette;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

/// <summary>
/// Side panel content for the Genre Connections visualization.
/// Uses colored group headers with a dot indicator.
/// </summary>
public partial class GenreConnectionsSidePanelUserControl : UserControl
{
    /// <summary>
    /// Expression-bodied, so the palette is read on every access; each brush takes the palette
    /// color at build time and does not follow later palette changes.
    /// </summary>
    private static Color MarkerColor => Palette.MarkerColor;
    private static Color StrongColor => Palette.StrongColor;

    public GenreConnectionsSidePanelUserControl() => InitializeComponent();

    /// <summary>Callback when the user clicks an item badge.</summary>
    public Action<GenreConnectionItem>? OnItemClicked { get; set; }

    /// <summary>
    /// Populates the panel with connection data.
    /// </summary>
    public void SetData(string genreName, IReadOnlyList<GenreConnectionGroup> groups)
    {
        // Clearing first makes every call a full replacement, so a null or empty group list leaves
        // the panel blank instead of showing the previous genre.
        ContentPanel.Children.Clear();

        if (groups is null || groups.Count == 0)
            return;

        // The title is added only after the empty check, so a call with no groups never leaves a
        // lone title.
        ContentPanel.Children.Add(BuildHeader(genreName));

        foreach (var group in groups)
        {
            // Empty groups are skipped, so if every group is empty the panel shows only the title.
            if (group.Items is null || group.Items.Count == 0)
                continue;

            ContentPanel.Children.Add(BuildGroupSection(group));
        }
    }

    private static FrameworkElement BuildHeader(string genreName)
    {
        return new TextBlock
        {
            Text = genreName,
            FontSize = 13,
            FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(MarkerColor),
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(0, 0, 0, 14),
            TextWrapping = TextWrapping.Wrap
        };
    }

    private FrameworkElement BuildGroupSection(GenreConnectionGroup group)
    {
        // The same color tints the dot and every badge in the section, and connection types
        // missing from the map fall back to gray.
        var groupColor = GenreConnectionColors.For(group.ConnectionType);

        // Color bead — a small circle in the group's color
        var bead = new Ellipse
        {
            Width = 8,
            Height = 8,
            Fill = new SolidColorBrush(groupColor),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 6, 0)
        };

        var headerText = new TextBlock
        {
            Text = group.Title,
            FontSize = 10,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(StrongColor),
            VerticalAlignment = VerticalAlignment.Center
        };

        var headerPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 0, 0, 6)
        };
        headerPanel.Children.Add(bead);
        headerPanel.Children.Add(headerText);

        // The WrapPanel lets badges flow onto extra rows when they exceed the panel width.
        var itemPanel = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 0, 0, 12)
        };

        foreach (var item in group.Items)
        {
            itemPanel.Children.Add(BuildBadge(item, groupColor));
        }

        var stack = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Children = { headerPanel, itemPanel }
        };

        return stack;
    }

    private FrameworkElement BuildBadge(GenreConnectionItem item, Color groupColor)
    {
        // Three alphas of the group color are used: 0x20 (about 12% opacity) for the resting fill,
        // 0x80 (about 50%) for the border, and 0x38 (about 22%) for the hover fill, which sits
        // between them.
        var bgColor = Color.FromArgb(0x20, groupColor.R, groupColor.G, groupColor.B);
        var brightBrush = new SolidColorBrush(Color.FromArgb(0x80, groupColor.R, groupColor.G, groupColor.B));

        var badgeBorder = new Border
        {
            CornerRadius = new CornerRadius(12),
            Background = new SolidColorBrush(bgColor),
            BorderBrush = brightBrush,
            BorderThickness = new Thickness(1),
            Padding = new Thickness(10, 4, 10, 4),
            Margin = new Thickness(0, 0, 5, 5)
        };

        var text = new TextBlock
        {
            Text = item.DisplayName,
            FontSize = item.ConnectionType == GenreConnectionType.Year ? 12 : 11,
            FontWeight = item.ConnectionType == GenreConnectionType.Year
                ? FontWeights.Bold
                : FontWeights.Normal,
            Foreground = new SolidColorBrush(MarkerColor),
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 220
        };

        badgeBorder.Child = text;
        badgeBorder.Cursor = Cursors.Hand;

        // Hover highlight
        badgeBorder.MouseEnter += (_, _) =>
        {
            badgeBorder.Background = new SolidColorBrush(
                Color.FromArgb(0x38, groupColor.R, groupColor.G, groupColor.B));
        };
        badgeBorder.MouseLeave += (_, _) =>
        {
            // Restores the resting tint that bgColor captured when the badge was built.
            badgeBorder.Background = new SolidColorBrush(bgColor);
        };

        // Click notifies the listener
        var capturedItem = item;
        // Using the tunneling Preview event fires the callback on press, not release, and setting
        // Handled keeps the bubbling MouseLeftButtonDown from reaching ancestor handlers.
        badgeBorder.PreviewMouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            // With no listener attached, the press is still consumed and nothing else happens.
            OnItemClicked?.Invoke(capturedItem);
        };

        // For example, "Rock · 12 tracks". The tooltip shows the full name even when the badge
        // text is cut off at its 220 width.
        ToolTipService.SetToolTip(badgeBorder, $"{item.DisplayName} · {item.TrackCount} tracks");

        return badgeBorder;
    }
}

/// <summary>Color map for connection types.</summary>
internal static class GenreConnectionColors
{
    /// <summary>
    /// Only Artist, Label and Year have entries here.
    /// </summary>
    public static readonly IReadOnlyDictionary<GenreConnectionType, Color> Map =
        new Dictionary<GenreConnectionType, Color>
        {
            [GenreConnectionType.Artist] = Color.FromRgb(155, 89, 182),
            [GenreConnectionType.Label] = Color.FromRgb(232, 168, 56),
            [GenreConnectionType.Year] = Color.FromRgb(26, 188, 156),
        };

    public static Color For(GenreConnectionType type)
    {
        // TryGetValue avoids a KeyNotFoundException for unmapped types and returns gray instead.
        return Map.TryGetValue(type, out var c) ? c : Colors.Gray;
    }
}
