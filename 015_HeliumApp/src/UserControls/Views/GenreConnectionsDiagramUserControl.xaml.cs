/*
 * Draws a radial diagram around one genre: a center circle with the genre name, and for each
 * connection group (artists, labels, years) a fan of circular nodes on an arc, each joined to the
 * center by a line. SetData copies the graph and calls Render. Render clears the diagram, legend
 * and node map, then either shows a single message shape or builds nodes and lines, rebuilds the
 * legend, adds everything in z-order and queues an auto-fit. Clicking a legend row toggles that
 * type in _deactivatedTypes and renders again, so hidden types stay hidden until the next SetData.
 * Clicks on a node circle or label go to OnNodeClicked, and hovering a node or its line highlights
 * both.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Helium.App.Converters;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using Helium.App.UserControls.Views;

namespace Helium.App.UserControls.Views;

public partial class GenreConnectionsDiagramUserControl : HelpBaseUserControl
{
    private const double CenterSize = 88;
    /// <summary>
    /// Width and height of each node's diagram shape and of its circle.
    /// </summary>
    private const double NodeSize = 64;
    private const double NodeLabelWidth = 80;
    /// <summary>
    /// Used for the vertical offsets of a node's circle and of its label.
    /// </summary>
    private const double NodeShapeSize = 64;
    /// <summary>
    /// Floor for the inner ring radius, so small groups don't crowd the center shape.
    /// </summary>
    private const double MinRingRadius = 300;
    private const double NodeSlotWidth = 90; // center-to-center distance between adjacent nodes on the arc
    private const double OuterRingGap = 84; // extra radial gap between the primary and secondary (overflow) rings

    /// <summary>
    /// Assigned in the constructor and used as the Style of every shape built here.
    /// </summary>
    private Style _transparentShapeStyle = null!;

    private readonly GenreConnectionsGraph _graph = new();
    /// <summary>
    /// Circle shapes keyed by NodeKey, filled in MakeCircleShape and emptied on every Render; a
    /// later item with the same key replaces the earlier entry.
    /// </summary>
    private readonly Dictionary<string, RadDiagramShape> _nodeShapes = new();
    /// <summary>
    /// Types hidden through the legend. Render skips their groups and BuildLegend greys their rows.
    /// </summary>
    private readonly HashSet<GenreConnectionType> _deactivatedTypes = new();
    /// <summary>
    /// Static converters, shared by every instance of this control.
    /// </summary>
    private static readonly ArtistImageWithFallbackConverter _artistImageConverter = new();
    private static readonly FilePathToImageConverter _labelImageConverter = new();
    private static readonly System.Windows.Media.Color _centerRingColor = System.Windows.Media.Color.FromRgb(104, 155, 200);
    // Theme-aware primary text color.
    private static System.Windows.Media.Color NodeNameColor => Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MarkerColor;

    /// <summary>
    /// Called with the clicked item on a left button press on a node circle or label. When null,
    /// the press is still marked handled and nothing else happens.
    /// </summary>
    public Action<GenreConnectionItem>? OnNodeClicked { get; set; }

    public GenreConnectionsDiagramUserControl()
    {
        InitializeComponent();
        // Must come after InitializeComponent, which loads the XAML resources this key is read
        // from.
        _transparentShapeStyle = (Style)Resources["TransparentShapeStyle"];
    }

    public void SetData(GenreConnectionsGraph graph)
    {
        // Reset any legend selection from a previous render.
        _deactivatedTypes.Clear();
        // Passes a new list holding the same group objects rather than graph.Groups itself.
        _graph.SetData(graph.CenterGenreId, graph.CenterGenreName, new List<GenreConnectionGroup>(graph.Groups));
        Render();
    }

    private void Render()
    {
        ConnectionsDiagram.Clear();
        LegendPanel.Children.Clear();
        _nodeShapes.Clear();

        // A center id of zero or less means no genre is selected; a selected genre with no groups
        // shows its own message.
        var hasContent = _graph.CenterGenreId > 0 && _graph.Groups.Count > 0;

        if (!hasContent)
        {
            var message = _graph.CenterGenreId <= 0
                ? "Select a genre to see its connections"
                : $"No connections found for \"{_graph.CenterGenreName}\"";

            var emptyShape = new RadDiagramShape
            {
                Style = _transparentShapeStyle,
                Content = new TextBlock
                {
                    Text = message,
                    FontSize = 14,
                    Foreground = new SolidColorBrush(Color.FromRgb(0x70, 0x70, 0x78)),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                },
                IsResizingEnabled = false,
                IsDraggingEnabled = false,
                Width = 420,
                Height = 40,
                Position = new Point(-210, -20)
            };
            ConnectionsDiagram.AddShape(emptyShape);
            // Auto-fit runs here as well, so the message is framed like a full diagram.
            ScheduleAutoFit();
            return;
        }

        var shapes = new List<RadDiagramShape>();
        var connections = new List<RadDiagramConnection>();

        var centerShape = BuildCenterShape(_graph.CenterGenreName);

        var ringSlotAngle = 2 * Math.PI / 3.0; // 120° between consecutive types
        // Section centers indexed by the type switch below: Artist points left at π, Label at -π/3
        // and Year at π/3. WPF's y axis points down, so -π/3 is up-right and π/3 is down-right.
        var sectionAngles = new[] { Math.PI, -Math.PI / 3, Math.PI / 3 };

        foreach (var group in _graph.Groups)
        {
            if (group.Items == null || group.Items.Count == 0)
                continue;
            if (_deactivatedTypes.Contains(group.ConnectionType))
                continue;

            // Any type outside the three known ones falls back to index 0 and shares the Artist
            // section.
            var typeIndex = group.ConnectionType switch
            {
                GenreConnectionType.Artist => 0,
                GenreConnectionType.Label => 1,
                GenreConnectionType.Year => 2,
                _ => 0
            };
            var sectionAngle = sectionAngles[typeIndex];
            var n = group.Items.Count;
            var groupColor = GenreConnectionColors.For(group.ConnectionType);

            // Two-ring layout. Inner ring holds up to seven nodes so they never run into each
            // other; the rest go on a wider outer ring instead of the item vanishing off-canvas.
            var typeArc = ringSlotAngle * 0.9;
            // The radius is large enough to give each node NodeSlotWidth of arc length. For n = 7:
            // 7 × 90 / 1.885 ≈ 334. For n = 5: about 239, so the 300 floor applies.
            var primaryRadius = Math.Max(MinRingRadius, n * NodeSlotWidth / typeArc);
            // Sized from n, not from primaryCount, so the outer ring is always OuterRingGap beyond
            // the inner one.
            var outerRadius = primaryRadius + OuterRingGap;
            var startAngle = sectionAngle - typeArc / 2.0;

            // Item order decides the rings: the first seven items go inner, the rest outer. For n
            // = 10 that is 7 inner and 3 outer.
            var primaryCount = Math.Min(n, 7);
            var outerCount = n - primaryCount;

            // With 7 nodes the step is 1.885 / 6 ≈ 0.314 rad (18°), so nodes run from 54° before
            // the section angle to 54° after it.
            var primaryStep = primaryCount > 1 ? typeArc / (primaryCount - 1) : 0;
            // A single primary node sits dead on the section angle instead of off to one edge.
            for (var i = 0; i < primaryCount; i++)
            {
                var angle = primaryCount > 1 ? startAngle + i * primaryStep : sectionAngle;
                PlacePrimaryNode(centerShape, group.Items[i], groupColor, primaryRadius, angle, shapes, connections);
            }

            // The outer ring spreads its own count over the same arc. With 3 outer nodes they sit
            // at the two arc ends and the middle.
            var innerStep = outerCount > 1 ? typeArc / (outerCount - 1) : 0;
            for (var i = 0; i < outerCount; i++)
            {
                var angle = outerCount > 1 ? startAngle + i * innerStep : sectionAngle;
                PlacePrimaryNode(centerShape, group.Items[primaryCount + i], groupColor, outerRadius, angle, shapes, connections);
            }
        }

        // The legend lists every type from the color map, including deactivated ones, so they can
        // be switched back on.
        BuildLegend();

        AddToDiagram(connections, shapes, centerShape);
        ScheduleAutoFit();
    }

    /// <summary>
    /// Used for both inner and outer nodes; only radius and angle differ between them.
    /// </summary>
    private void PlacePrimaryNode(RadDiagramShape centerShape, GenreConnectionItem item, Color groupColor, double radius, double angle, List<RadDiagramShape> shapes, List<RadDiagramConnection> connections)
    {
        // Set once the conn exists. The node's hover handlers run later, once the layout exists, so they can reach into it.
        RadDiagramConnection? conn = null;

        // Coordinates are relative to the diagram origin, where BuildCenterShape centers the
        // center shape.
        var x = radius * Math.Cos(angle);
        var y = radius * Math.Sin(angle);

        var (imgShape, photo, imgContent) = MakeCircleShape(item, groupColor);
        // Position is the top-left corner, so half the size is subtracted to put the circle's
        // center on (x, y).
        imgShape.Position = new Point(x - NodeSize / 2, y - NodeShapeSize / 2);
        shapes.Add(imgShape);

        var labelShape = MakeLabelShape(item);
        // The label sits 3 px below the bottom edge of the circle, centered on the same x.
        labelShape.Position = new Point(x - NodeLabelWidth / 2, y + NodeShapeSize / 2 + 3);
        shapes.Add(labelShape);

        // Hovering the connection line lights up the matching node too.
        void OnHover()
        {
            // Full-opacity, thicker line and a brightened, thicker border mark the hovered pair.
            conn!.Stroke = new SolidColorBrush(groupColor);
            conn.StrokeThickness = 2;
            photo.BorderBrush = new SolidColorBrush(BrightenColor(groupColor));
            photo.BorderThickness = new Thickness(3.5);
        }
        void OnUnhover()
        {
            // These values must match the connection's initial stroke below and the 2.5 border set
            // in BuildNodeCircle, or leaving the node will not restore the starting look.
            conn!.Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 };
            conn.StrokeThickness = 1.2;
            photo.BorderBrush = new SolidColorBrush(groupColor);
            photo.BorderThickness = new Thickness(2.5);
        }

        // A straight line from the center shape to the node's circle shape, with no end caps.
        conn = new RadDiagramConnection
        {
            Source = centerShape,
            Target = imgShape,
            IsManipulationEnabled = false,
            Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 },
            StrokeThickness = 1.2,
            SourceCapType = CapType.None,
            TargetCapType = CapType.None
        };

        // ToolTipService works on the line.
        ToolTipService.SetToolTip(conn, $"{ConnectionTypeLabel(item.ConnectionType)}: {item.DisplayName}");
        // Keeps the line's tooltip visible for six seconds.
        ToolTipService.SetShowDuration(conn, 6000);
        conn.MouseEnter += (_, _) => OnHover();
        conn.MouseLeave += (_, _) => OnUnhover();

        // Hovering the node lights up its connection line too.
        imgContent.MouseEnter += (_, _) => OnHover();
        // imgContent is the node grid, which also has its own scale-on-hover handlers from
        // BuildNodeCircle.
        imgContent.MouseLeave += (_, _) => OnUnhover();

        connections.Add(conn);
    }

    private void AddToDiagram(List<RadDiagramConnection> connections, List<RadDiagramShape> shapes, RadDiagramShape centerShape)
    {
        // Connections go behind the nodes
        foreach (var conn in connections)
        {
            // Connections are added first with z-index 0 so nodes draw over line ends.
            conn.ZIndex = 0;
            ConnectionsDiagram.AddConnection(conn);
        }
        // Nodes in front (zIndex=1 > connections=0)
        foreach (var shape in shapes)
        {
            // Only raises z-indexes below 1, so a shape already set higher keeps its value.
            if (shape.ZIndex < 1) shape.ZIndex = 1;
            ConnectionsDiagram.AddShape(shape);
        }
        // Center always on top
        centerShape.ZIndex = 2;
        // The center is added last with z-index 2, above every node and line.
        ConnectionsDiagram.AddShape(centerShape);
    }

    private void ScheduleAutoFit()
    {
        // Background priority runs after pending layout and render work, so shapes have their
        // sizes when AutoFit measures the content.
        Dispatcher.InvokeAsync(() =>
        {
            // Leaves a 60 px margin around the fitted content.
            ConnectionsDiagram.AutoFit(new Thickness(60), true);
        }, System.Windows.Threading.DispatcherPriority.Background);
    }

    private (RadDiagramShape shape, Border photo, Grid content) MakeCircleShape(GenreConnectionItem item, Color borderColor)
    {
        var (grid, photo) = BuildNodeCircle(item, borderColor);
        var key = NodeKey(item);
        var shape = new RadDiagramShape
        {
            Style = _transparentShapeStyle,
            Content = grid,
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = NodeSize,
            Height = NodeSize
        };
        // Types outside the three known ones get a null key and are not put in the map.
        if (key != null) _nodeShapes[key] = shape;
        return (shape, photo, grid);
    }

    private RadDiagramShape MakeLabelShape(GenreConnectionItem item)
    {
        return new RadDiagramShape
        {
            Style = _transparentShapeStyle,
            Content = BuildNodeLabel(item),
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = NodeLabelWidth,
            Height = 34
        };
    }

    private RadDiagramShape BuildCenterShape(string genreName)
    {
        // About 181 px; see ComputeCenterDiameter.
        var diameter = ComputeCenterDiameter();

        // The glyph scales with the diameter at 35% of it.
        var diceIcon = new TextBlock
        {
            Text = "\uE8D6",
            FontFamily = new FontFamily("Segoe Fluent Icons"),
            FontSize = diameter * 0.35,
            Foreground = new SolidColorBrush(Color.FromArgb(0xCC, 0xB0, 0xC0, 0xE0)),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        // Not hit-testable, so presses pass through the ring to whatever lies beneath.
        var ring = new Ellipse
        {
            Width = diameter,
            Height = diameter,
            Stroke = new SolidColorBrush(_centerRingColor),
            StrokeThickness = 2,
            Fill = new SolidColorBrush(Color.FromArgb(48, 48, 48, 54)),
            IsHitTestVisible = false
        };

        var innerGrid = new Grid { Width = diameter, Height = diameter };
        innerGrid.Children.Add(ring);
        innerGrid.Children.Add(diceIcon);

        var labelText = new TextBlock
        {
            Text = genreName,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center,
            FontSize = 13,
            FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(NodeNameColor),
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(0, 8, 0, 0),
            MaxWidth = 128
        };

        // Stacks the ring above the genre name in two auto-sized rows.
        var container = new Grid();
        container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        Grid.SetRow(innerGrid, 0);
        Grid.SetRow(labelText, 1);
        container.Children.Add(innerGrid);
        container.Children.Add(labelText);

        // Positioned so its top-left is half a diameter up and left, which puts the ring's center
        // on the origin.
        var shape = new RadDiagramShape
        {
            Style = _transparentShapeStyle,
            Content = container,
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = diameter,
            Height = diameter,
            Position = new Point(-diameter / 2, -diameter / 2)
        };

        return shape;
    }

    private (Grid grid, Border photo) BuildNodeCircle(GenreConnectionItem item, Color borderColor)
    {
        // Year items get a colored circle with the year as text; all other types get an image
        // circle.
        var circle = item.ConnectionType == GenreConnectionType.Year
            ? BuildYearCircle(item, NodeSize)
            : BuildImageCircle(item, NodeSize);

        circle.BorderBrush = new SolidColorBrush(borderColor);
        circle.BorderThickness = new Thickness(2.5);

        ToolTipService.SetToolTip(circle, $"{item.DisplayName} · {item.TrackCount} tracks");
        ToolTipService.SetShowDuration(circle, 8000);
        circle.Cursor = Cursors.Hand;
        var capturedItem = item;
        circle.PreviewMouseLeftButtonDown += (_, e) =>
        {
            // Marking the press handled stops it from going on to the diagram's own handlers for
            // the shape.
            e.Handled = true;
            OnNodeClicked?.Invoke(capturedItem);
        };

        // The outer Grid holds the background circle and the photo
        var blackBg = new Ellipse
        {
            Width = NodeSize,
            Height = NodeSize,
            Fill = StyleHelper.ThumbnailBottomColor
        };

        var grid = new Grid
        {
            Width = NodeSize,
            Height = NodeSize
        };
        grid.Children.Add(blackBg);
        grid.Children.Add(circle);
        // The grid scales up slightly while hovered.
        grid.RenderTransformOrigin = new Point(0.5, 0.5);
        // The transform is held in a local variable so the enter and leave handlers animate the
        // same instance.
        grid.RenderTransform = new ScaleTransform(1, 1);
        var scale = (ScaleTransform)grid.RenderTransform;
        grid.MouseEnter += (_, _) =>
        {
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1, 1.08, TimeSpan.FromMilliseconds(130)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1, 1.08, TimeSpan.FromMilliseconds(130)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
        };
        grid.MouseLeave += (_, _) =>
        {
            // The shrink always starts at 1.08 and takes 110 ms, slightly faster than the 130 ms
            // grow.
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1.08, 1, TimeSpan.FromMilliseconds(110)));
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1.08, 1, TimeSpan.FromMilliseconds(110)));
        };

        return (grid, circle);
    }

    private static Border BuildImageCircle(GenreConnectionItem item, double size)
    {
        ImageSource? imageSource;

        if (item.ConnectionType == GenreConnectionType.Artist)
        {
            // A null path is passed as an empty string. A result that is not an ImageSource
            // becomes null, which leaves the brush without an image.
            imageSource = _artistImageConverter.Convert(item.ArtistPicturePath ?? string.Empty, typeof(System.Windows.Media.Imaging.BitmapImage), null!, null!) as ImageSource;
        }
        else
        {
            imageSource = _labelImageConverter.Convert(item.LabelPicturePath ?? string.Empty, typeof(System.Windows.Media.Imaging.BitmapImage), null!, null!) as ImageSource;
        }

        var imageBrush = new ImageBrush
        {
            ImageSource = imageSource,
            Stretch = Stretch.UniformToFill,
            RelativeTransform = new ScaleTransform(1, 1, 0.5, 0.5)
        };

        return new Border
        {
            Width = size,
            Height = size,
            CornerRadius = new CornerRadius(999),
            ClipToBounds = true,
            Background = imageBrush,
            HorizontalAlignment = HorizontalAlignment.Center
        };
    }

    private static Border BuildYearCircle(GenreConnectionItem item, double size)
    {
        var yearText = new TextBlock
        {
            Text = item.Year.ToString(),
            FontSize = size * 0.22,
            FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(Color.FromRgb(0xE0, 0xF0, 0xF0)),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        return new Border
        {
            Width = size,
            Height = size,
            CornerRadius = new CornerRadius(999),
            ClipToBounds = true,
            Background = new SolidColorBrush(Color.FromArgb(0x55, 0x1A, 0xBC, 0x9C)),
            HorizontalAlignment = HorizontalAlignment.Center,
            Child = yearText
        };
    }

    private FrameworkElement BuildNodeLabel(GenreConnectionItem item)
    {
        var label = new TextBlock
        {
            Text = item.DisplayName,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center,
            FontSize = 10,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(NodeNameColor),
            TextTrimming = TextTrimming.CharacterEllipsis,
            TextWrapping = TextWrapping.Wrap,
            MaxWidth = NodeLabelWidth,
            Width = NodeLabelWidth,
            Cursor = Cursors.Hand
        };
        // Clicking the label has the same effect as clicking the node's circle.
        var capturedItem = item;
        label.PreviewMouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            OnNodeClicked?.Invoke(capturedItem);
        };
        return label;
    }

    private void BuildLegend()
    {
        // One legend row per entry in the color map, even when the graph has no group of that
        // type; such rows show only the title.
        foreach (var (type, color) in GenreConnectionColors.Map)
        {
            var isDeactivated = _deactivatedTypes.Contains(type);
            GenreConnectionGroup? group = null;
            foreach (var g in _graph.Groups)
            {
                // Only the first group of a type is used for the count.
                if (g.ConnectionType == type) { group = g; break; }
            }

            var dot = new Ellipse
            {
                Width = 10,
                Height = 10,
                Fill = isDeactivated
                    ? new SolidColorBrush(Color.FromArgb(0x55, 0x88, 0x88, 0x88))
                    : new SolidColorBrush(color),
                Margin = new Thickness(0, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            var labelText = ConnectionTypeTitle(type);
            if (group != null)
            {
                // Only the first chunk is fetched up front, so the count is labelled explicitly instead
                // of letting the user assume that is everything.
                labelText = group.TotalCount > group.Count
                    ? $"{labelText}  {group.Count} of {group.TotalCount}"
                    : $"{labelText}  {group.Count}";
            }

            var label = new TextBlock
            {
                Text = labelText,
                FontSize = 10,
                Foreground = isDeactivated
                    ? new SolidColorBrush(Color.FromArgb(0x55, 0xB0, 0xB0, 0xB8))
                    : new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB8)),
                VerticalAlignment = VerticalAlignment.Center
            };

            var stackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 2, 0, 2),
                Cursor = Cursors.Hand
            };
            stackPanel.Children.Add(dot);
            stackPanel.Children.Add(label);

            var captured = type;
            stackPanel.PreviewMouseLeftButtonDown += (_, e) =>
            {
                e.Handled = true;
                // Toggles the type: a hidden type is shown again, a shown type is hidden.
                if (_deactivatedTypes.Contains(captured))
                    _deactivatedTypes.Remove(captured);
                else
                    _deactivatedTypes.Add(captured);
                // Render clears LegendPanel, so this row is replaced by a newly built one
                // reflecting the new state.
                Render();
            };

            LegendPanel.Children.Add(stackPanel);
        }
    }

    /// <summary>
    /// 128 × √2 ≈ 181.02, the diagonal of a 128-px square.
    /// </summary>
    private static double ComputeCenterDiameter()
    {
        // Diagonal of the text box, so the ring around the name reads as a separate circle.
        var textHeight = 128.0;
        var textWidth = 128.0;
        return Math.Sqrt(textHeight * textHeight + textWidth * textWidth);
    }

    /// <summary>
    /// The prefix keeps ids of different types apart, so artist 5 ("a:5") and label 5 ("l:5") get
    /// separate keys.
    /// </summary>
    private static string? NodeKey(GenreConnectionItem item) =>
        item.ConnectionType switch
        {
            GenreConnectionType.Artist => $"a:{item.ArtistId}",
            GenreConnectionType.Label => $"l:{item.LabelId}",
            GenreConnectionType.Year => $"y:{item.Year}",
            _ => null
        };

    private static string ConnectionTypeTitle(GenreConnectionType type) =>
        type switch
        {
            GenreConnectionType.Artist => "ARTISTS",
            GenreConnectionType.Label => "LABELS",
            GenreConnectionType.Year => "YEARS",
            _ => type.ToString()
        };

    private static string ConnectionTypeLabel(GenreConnectionType type) =>
        type switch
        {
            GenreConnectionType.Artist => "Artist",
            GenreConnectionType.Label => "Label",
            GenreConnectionType.Year => "Year",
            _ => type.ToString()
        };

    /// <summary>
    /// Alpha is kept. For R = 100: 100 + 155 × 0.45 = 169.75, which the byte cast truncates to 169.
    /// A channel of 255 stays 255.
    /// </summary>
    private static Color BrightenColor(Color color)
    {
        // 45% of the remaining headroom towards white
        return Color.FromArgb(color.A,
            (byte)(color.R + (255 - color.R) * 0.45),
            (byte)(color.G + (255 - color.G) * 0.45),
            (byte)(color.B + (255 - color.B) * 0.45));
    }
}
