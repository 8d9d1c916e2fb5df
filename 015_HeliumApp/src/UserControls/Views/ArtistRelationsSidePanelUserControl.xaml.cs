/*
 * Builds, in code rather than XAML, a side panel that shows one artist's name followed by a
 * section for each relation group that has artists. SetData wipes the panel and rebuilds it from
 * the groups it is given. BuildGroupSection takes the group's color from RelationColors and hands
 * it to BuildArtistBadge, which tints each badge by whether the artist is in the library. Badges
 * with a positive ArtistId get hover and click handling, and clicks go out through
 * OnArtistClicked, which the hosting code sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Helium.Abstractions.Types;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Views;

public partial class ArtistRelationsSidePanelUserControl : UserControl
{
    /// <summary>
    /// Expression-bodied properties, so the palette is read again on every use rather than stored
    /// once.
    /// </summary>
    private static Color MarkerColor => VisualStudio2013Palette.Palette.MarkerColor;
    private static Color StrongColor => VisualStudio2013Palette.Palette.StrongColor;

    /// <summary>
    /// Called with the clicked badge's item; when it is null, clicks on linked badges are still
    /// marked handled but do nothing else.
    /// </summary>
    public Action<ArtistRelationItem>? OnArtistClicked { get; set; }

    public ArtistRelationsSidePanelUserControl()
    {
        InitializeComponent();
    }

    public void SetData(string artistName, List<ArtistRelationGroup> groups)
    {
        // Clearing first makes each call replace the previous content; null or empty groups leave
        // the panel fully empty, with no header either.
        ContentPanel.Children.Clear();

        if (groups == null || groups.Count == 0)
        {
            return;
        }

        ContentPanel.Children.Add(BuildArtistHeader(artistName));

        foreach (var group in groups)
        {
            // Groups without artists produce no section, so a list holding only empty groups shows
            // just the artist header.
            if (group.Artists == null || group.Artists.Count == 0)
                continue;

            ContentPanel.Children.Add(BuildGroupSection(group));
        }
    }

    private static FrameworkElement BuildArtistHeader(string artistName)
    {
        return new TextBlock
        {
            Text = artistName,
            FontSize = 13,
            FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(MarkerColor),
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(0, 0, 0, 14),
            TextWrapping = TextWrapping.Wrap
        };
    }

    private FrameworkElement BuildGroupSection(ArtistRelationGroup group)
    {
        // Relation types missing from RelationColors.Map come back gray, so every group still gets
        // a dot and badge color.
        var groupColor = RelationColors.For(group.RelationType);

        var dotEllipse = new Ellipse
        {
            Width = 8,
            Height = 8,
            Fill = new SolidColorBrush(groupColor),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 6, 0)
        };

        var label = new TextBlock
        {
            Text = group.Title,
            FontSize = 10,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(StrongColor),
            VerticalAlignment = VerticalAlignment.Center
        };

        var headerStack = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 0, 0, 6)
        };
        headerStack.Children.Add(dotEllipse);
        headerStack.Children.Add(label);

        var badgesPanel = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 0, 0, 12)
        };

        foreach (var item in group.Artists)
        {
            badgesPanel.Children.Add(BuildArtistBadge(item, groupColor));
        }

        var section = new StackPanel { Orientation = Orientation.Vertical };
        section.Children.Add(headerStack);
        section.Children.Add(badgesPanel);

        return section;
    }

    private FrameworkElement BuildArtistBadge(ArtistRelationItem item, Color groupColor)
    {
        // Library artists get a stronger tint, 40 of 255 (about 16% opacity) against 20 (about
        // 8%); the border stays at 128 (about 50%) either way.
        var alpha = item.IsInLibrary ? (byte)40 : (byte)20;
        var bgColor = Color.FromArgb(alpha, groupColor.R, groupColor.G, groupColor.B);
        var borderColor = Color.FromArgb(128, groupColor.R, groupColor.G, groupColor.B);

        var badgeBorder = new Border
        {
            CornerRadius = new CornerRadius(12),
            Background = new SolidColorBrush(bgColor),
            BorderBrush = new SolidColorBrush(borderColor),
            BorderThickness = new Thickness(1),
            Padding = new Thickness(10, 4, 10, 4),
            Margin = new Thickness(0, 0, 5, 5)
        };

        var foreground = item.IsInLibrary ? MarkerColor : StrongColor;

        badgeBorder.Child = new TextBlock
        {
            Text = item.ArtistName,
            FontSize = 11,
            Foreground = new SolidColorBrush(foreground),
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 220
        };

        // Only items with a positive ArtistId get the hand cursor, the hover effect and the click
        // callback; the rest only show a tooltip.
        if (item.ArtistId > 0)
        {
            badgeBorder.Cursor = Cursors.Hand;
            badgeBorder.MouseEnter += (_, _) =>
            {
                // Hover adds 24 to the badge's alpha, so 40 becomes 64 and 20 becomes 44; Math.Min
                // caps the sum at 255 before the byte cast.
                badgeBorder.Background = new SolidColorBrush(Color.FromArgb((byte)Math.Min(255, alpha + 24),
                    groupColor.R, groupColor.G, groupColor.B));
            };
            badgeBorder.MouseLeave += (_, _) =>
            {
                // Restores the exact resting background computed above, so repeated hovering never
                // builds up the tint.
                badgeBorder.Background = new SolidColorBrush(bgColor);
            };

            var capturedItem = item;
            badgeBorder.PreviewMouseLeftButtonDown += (_, e) =>
            {
                // Handling the tunneling preview event also stops the matching bubbling
                // mouse-down, so containing controls do not act on the same press.
                e.Handled = true;
                OnArtistClicked?.Invoke(capturedItem);
            };
        }

        // With roles the tooltip reads "Name — Status (Roles)"; an in-library artist without roles
        // gets "Name — Status"; anyone else gets just the name.
        var tooltipText = item.HasRoles
            ? $"{item.ArtistName} — {item.StatusText} ({item.Roles})"
            : item.IsInLibrary ? $"{item.ArtistName} — {item.StatusText}" : item.ArtistName;

        ToolTipService.SetToolTip(badgeBorder, tooltipText);

        return badgeBorder;
    }
}

/// <summary>
/// Fixed lookup from relation type to the accent color used for group dots, badge fills and badge
/// borders.
/// </summary>
internal static class RelationColors
{
    public static readonly IReadOnlyDictionary<HeliumRelationTypes, Color> Map =
        new Dictionary<HeliumRelationTypes, Color>
        {
            { HeliumRelationTypes.DirectedBy,        Color.FromRgb(232, 168,  56) },
            { HeliumRelationTypes.WrittenBy,         Color.FromRgb(232,  56,  90) },
            { HeliumRelationTypes.Remix,             Color.FromRgb(155,  89, 182) },
            { HeliumRelationTypes.Featured,          Color.FromRgb( 52, 152, 219) },
            { HeliumRelationTypes.PerformingOrchestra, Color.FromRgb(230, 126, 34) },
            { HeliumRelationTypes.Conductor,         Color.FromRgb( 39, 174,  96) },
            { HeliumRelationTypes.Choir,             Color.FromRgb( 26, 188, 156) },
            { HeliumRelationTypes.Vocal,             Color.FromRgb(231,  76,  60) },
            { HeliumRelationTypes.Producer,          Color.FromRgb(192, 202,  51) },
            { HeliumRelationTypes.Percussion,        Color.FromRgb(141, 110,  99) },
            { HeliumRelationTypes.Composer,          Color.FromRgb(236,  64, 122) }
        };

    /// <summary>
    /// Types not in Map return Colors.Gray instead of throwing.
    /// </summary>
    public static Color For(HeliumRelationTypes type) => Map.TryGetValue(type, out var c) ? c : Colors.Gray;
}
