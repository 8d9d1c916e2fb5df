/*
 * Draws a radial diagram around one year, with a centre chip and, for each connection type
 * (artists, genres, labels), a fan of photo nodes on rings, each tied to the centre by a line,
 * plus a legend that can hide or show each type. SetData refills the private _graph, clears the
 * hidden types and calls Render. Render wipes the diagram, the legend and the node-key map and
 * rebuilds all of them. A legend click changes _deactivatedTypes and calls Render again, so the
 * legend is rebuilt on every toggle. Shapes and lines are collected into lists and added in a
 * fixed z-order. Clicks on a node's photo or name go out through OnNodeClicked.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Helium.App.Converters;
using Helium.App.Helpers;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace Helium.App.UserControls.Views;

public partial class YearConnectionsDiagramUserControl : HelpBaseUserControl
{
    private const double CenterSize = 96;

    /// <summary>
    /// Diameter of the photo circle and of its background grid in BuildNodeCircle.
    /// </summary>
    private const double NodeSize = 64;

    /// <summary>Width of the name-label strip under each photo.</summary>
    private const double NodeLabelWidth = 80;

    /// <summary>
    /// Size of the diagram shape that hosts the node grid. PlacePrimaryNode uses it to centre the
    /// shape on its ring point and to place the label just below the circle, so it should stay
    /// equal to NodeSize.
    /// </summary>
    private const double NodeShapeSize = 64;

    /// <summary>Minimum radius of the primary (innermost) ring.</summary>
    private const double MinRingRadius = 300;

    /// <summary>Arc length between consecutive photos on a ring, touching photos included.</summary>
    private const double NodeSlotWidth = 90;

    /// <summary>Gap between the primary ring and the outer ring when overflow is shown.</summary>
    private const double OuterRingGap = 84;

    /// <summary>
    /// Shared by all instances and called directly in BuildImageCircle rather than through
    /// bindings.
    /// </summary>
    private static readonly ArtistImageWithFallbackConverter _artistImageConverter = new ArtistImageWithFallbackConverter();
    private static readonly FilePathToImageConverter _labelImageConverter = new FilePathToImageConverter();

    /// <summary>
    /// Read from the Telerik palette on every access, not cached.
    /// </summary>
    private static Color NodeNameColor => VisualStudio2013Palette.Palette.MarkerColor;

    // central year chip: teal accent.
    private static readonly Color _centerRingColor = Color.FromRgb(0x1A, 0xBC, 0x9C);

    /// <summary>Invoked when a photo/logo node is clicked - YearDetailsUserControl wires artist/genre/label
    /// nodes to these filter commands and year nodes to year navigation.</summary>
    public Action<YearConnectionItem>? OnNodeClicked { get; set; }

    /// <summary>
    /// The style lookup must come after InitializeComponent, because the XAML-defined Resources are
    /// loaded by that call.
    /// </summary>
    public YearConnectionsDiagramUserControl()
    {
        InitializeComponent();
        _transparentShapeStyle = (Style)Resources["TransparentShapeStyle"];
    }

    /// <summary>
    /// Owned by the control and refilled through its own SetData, so Render never reads the
    /// caller's graph object.
    /// </summary>
    private readonly YearConnectionsGraph _graph = new YearConnectionsGraph();
    /// <summary>
    /// Rebuilt on each render. MakeCircleShape stores shapes by NodeKey, so a later item with the
    /// same key replaces an earlier one.
    /// </summary>
    private readonly Dictionary<string, RadDiagramShape> _nodeShapes = [];
    /// <summary>
    /// Types hidden through the legend. They survive re-renders started by legend clicks but are
    /// reset whenever new data arrives.
    /// </summary>
    private readonly HashSet<YearConnectionType> _deactivatedTypes = [];
    private readonly Style _transparentShapeStyle;

    /// <summary>
    /// New data always starts with every type visible.
    /// </summary>
    public void SetData(YearConnectionsGraph graph)
    {
        _deactivatedTypes.Clear();
        _graph.SetData(graph.CenterYear, [.. graph.Groups]);
        Render();
    }

    private void Render()
    {
        ConnectionsDiagram.Clear();
        LegendPanel.Children.Clear();
        _nodeShapes.Clear();

        // A year of zero or less means nothing is selected. Otherwise the message means the graph
        // has no groups. Hidden types do not count here, so hiding every type still takes the
        // normal path and keeps the legend, which lets the user turn types back on.
        if (_graph.CenterYear <= 0 || _graph.Groups.Count == 0)
        {
            string text = _graph.CenterYear <= 0
                ? "Select a year to see its connections"
                : $"No connections found for \"{_graph.CenterYear}\"";
            // A 420×40 shape at (-210, -20) has its centre on the origin, the same point the
            // centre chip and rings use. This path builds no legend.
            var shape = new RadDiagramShape
            {
                Style = _transparentShapeStyle,
                Content = new TextBlock
                {
                    Text = text,
                    FontSize = 14,
                    Foreground = new SolidColorBrush(Color.FromRgb(0x70, 0x70, 0x78)),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                },
                IsResizingEnabled = false,
                IsDraggingEnabled = false,
                Width = 420,
                Height = 40,
                Position = new Point(-210, -20),
            };
            ConnectionsDiagram.AddShape(shape);
            ScheduleAutoFit();
            return;
        }

        var shapes = new List<RadDiagramShape>();
        var connections = new List<RadDiagramConnection>();

        // Built first because every connection uses it as its Source.
        var centerShape = BuildCenterShape(_graph.CenterYear);

        // Each connection type gets its own spot, rotated 120 degrees apart so they never hug each other:
        // artists (left), genres (up-right), labels (down-right).
        double arc = 2 * Math.PI / 3;
        // Angles are in radians. WPF's y axis points down, so -π/3 is up-right and π/3 is
        // down-right.
        double[] typeAngles = [Math.PI, -Math.PI / 3, Math.PI / 3];
        foreach (YearConnectionGroup group in _graph.Groups)
        {
            if (group.Items is null || group.Items.Count == 0 || _deactivatedTypes.Contains(group.ConnectionType)) continue;
            // Any other type falls back to index 0 and shares the artists' direction.
            int typeIndex = group.ConnectionType switch
            {
                YearConnectionType.Artist => 0,
                YearConnectionType.Genre => 1,
                YearConnectionType.Label => 2,
                _ => 0,
            };
            double baseAngle = typeAngles[typeIndex];
            int total = group.Items.Count;
            var groupColor = YearConnectionColors.For(group.ConnectionType);

            // Responsive ring: widen with item count instead of packing the viewport.
            double fan = arc * 0.90;
            // The radius is chosen so that all items, overflow included, get NodeSlotWidth of arc.
            // For 30 items, 30·90/1.885 ≈ 1432. For 5 items the result, about 239, is raised to
            // 300.
            double ringRadius = Math.Max(MinRingRadius, total * NodeSlotWidth / fan);
            double startAngle = baseAngle - fan / 2;

            // The first seven items go on the inner ring and the rest go on the outer ring,
            // OuterRingGap further out.
            int primaryCount = Math.Min(total, 7);
            int overflowCount = total - primaryCount;

            // Separate arcs - the concentric outer ring is deliberately split by gaps into fan segments rather
            // than one continuous round ring.
            double primarySpread = primaryCount > 1 ? fan / (primaryCount - 1) : 0;
            double outerRadius = ringRadius + OuterRingGap;
            // Overflow items are spread over the same 108° fan at the larger radius, whatever
            // their count.
            double outerSpread = overflowCount > 1 ? fan / (overflowCount - 1) : 0;

            for (int i = 0; i < primaryCount; i++)
            {
                double angle = primaryCount > 1 ? startAngle + i * primarySpread : baseAngle;
                PlacePrimaryNode(centerShape, group.Items[i], groupColor, ringRadius, angle, shapes, connections);
            }

            for (int i = 0; i < overflowCount; i++)
            {
                double angle = overflowCount > 1 ? startAngle + i * outerSpread : baseAngle;
                // Overflow items use the same placement as inner ones and differ only in radius
                // and angle.
                PlacePrimaryNode(centerShape, group.Items[primaryCount + i], groupColor, outerRadius, angle, shapes,
                    connections);
            }
        }

        // Built from _graph.Groups after the loop, so hidden types still get a legend entry.
        BuildLegend();

        // Called after all shapes exist, so the z-order can be applied in one pass.
        AddToDiagram(connections, shapes, centerShape);
        ScheduleAutoFit();
    }

    /// <summary>
    /// Converts polar coordinates around the origin to x and y. For example, radius 300 and angle π
    /// give (-300, 0). The photo is then placed at (-332, -32) and the 80-wide label at (-340, 35),
    /// which is 3 units below the circle's bottom edge.
    /// </summary>
    private void PlacePrimaryNode(RadDiagramShape centerShape, YearConnectionItem item, Color groupColor,
        double radius, double angle, List<RadDiagramShape> shapes, List<RadDiagramConnection> connections)
    {
        double x = radius * Math.Cos(angle);
        double y = radius * Math.Sin(angle);

        var (photoShape, border, root) = MakeCircleShape(item, groupColor);
        photoShape.Position = new Point(x - NodeShapeSize / 2, y - NodeShapeSize / 2);
        shapes.Add(photoShape);

        var labelShape = MakeLabelShape(item);
        labelShape.Position = new Point(x - NodeLabelWidth / 2, y + NodeShapeSize / 2 + 3);
        shapes.Add(labelShape);

        // The line runs from the centre chip to the photo shape, not to the label. Its ZIndex is
        // set later in AddToDiagram.
        var conn = new RadDiagramConnection
        {
            Source = centerShape,
            Target = photoShape,
            Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 },
            StrokeThickness = 1.2,
            SourceCapType = CapType.None,
            TargetCapType = CapType.None,
            IsManipulationEnabled = false
        };
        // The tooltip shows the singular type name, for example "Artist: " followed by the display
        // name.
        ToolTipService.SetToolTip(conn, ConnectionTypeLabel(item.ConnectionType) + ": " + item.DisplayName);
        ToolTipService.SetShowDuration(conn, 6000);
        // Hovering the line and hovering the photo both highlight the same line and photo border,
        // so either one points out the link.
        conn.MouseEnter += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 1.0 };
            conn.StrokeThickness = 2.0;
            border.BorderBrush = new SolidColorBrush(BrightenColor(groupColor));
            border.BorderThickness = new Thickness(3.5);
        };
        // Restores the values the line and border were created with (opacity 0.5, thickness 1.2,
        // border 2.5). These must stay in step with the creation code here and in BuildNodeCircle.
        conn.MouseLeave += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 };
            conn.StrokeThickness = 1.2;
            border.BorderBrush = new SolidColorBrush(groupColor);
            border.BorderThickness = new Thickness(2.5);
        };
        // Hover only the photo circle, NOT the label shape - the label under the circle must keep its own,
        // non-hover brightness while the circle brightens and thickens.
        root.MouseEnter += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 1.0 };
            conn.StrokeThickness = 2.0;
            border.BorderBrush = new SolidColorBrush(BrightenColor(groupColor));
            border.BorderThickness = new Thickness(3.5);
        };
        root.MouseLeave += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 };
            conn.StrokeThickness = 1.2;
            border.BorderBrush = new SolidColorBrush(groupColor);
            border.BorderThickness = new Thickness(2.5);
        };

        connections.Add(conn);
    }

    /// <summary>
    /// The order sets the layering: lines at z 0, node and label shapes at least 1, and the centre
    /// chip at 2, so lines run under the photos and end under the chip.
    /// </summary>
    private void AddToDiagram(List<RadDiagramConnection> connections, List<RadDiagramShape> shapes,
        RadDiagramShape centerShape)
    {
        // Connections (lines) below shapes
        foreach (var conn in connections)
        {
            conn.ZIndex = 0;
            ConnectionsDiagram.AddConnection(conn);
        }

        // Outer items above lines
        foreach (var s in shapes)
        {
            // Only shapes below 1 are raised, so a shape that already has a higher ZIndex keeps
            // it.
            if (s.ZIndex < 1) s.ZIndex = 1;
            ConnectionsDiagram.AddShape(s);
        }

        // Center shape on top
        centerShape.ZIndex = 2;
        ConnectionsDiagram.AddShape(centerShape);
    }

    /// <summary>
    /// Background priority queues the fit behind pending layout work, so it runs after the newly
    /// added shapes have been measured. The 60-unit margin keeps the outer labels off the viewport
    /// edge.
    /// </summary>
    private void ScheduleAutoFit()
    {
        // Defer AutoFit until the diagram has real dimensions.
        Dispatcher.InvokeAsync(() => ConnectionsDiagram.AutoFit(new Thickness(60), true),
            System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Returns the photo Border and the root Grid as well, so PlacePrimaryNode's hover handlers can
    /// change the border and hook the circle's mouse events. Items whose NodeKey is null are not
    /// registered in _nodeShapes.
    /// </summary>
    private (RadDiagramShape diagramShape, Border photo, Grid root) MakeCircleShape(YearConnectionItem item, Color groupColor)
    {
        var (root, photo) = BuildNodeCircle(item, groupColor);
        string? key = NodeKey(item);
        var diagramShape = new RadDiagramShape
        {
            Style = _transparentShapeStyle,
            Content = root,
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = NodeShapeSize,
            Height = NodeShapeSize,
        };
        if (key != null) _nodeShapes[key] = diagramShape;
        return (diagramShape, photo, root);
    }

    /// <summary>
    /// Plain name label directly under the photo - deliberately no border, background, or card styling.
    /// </summary>
    private RadDiagramShape MakeLabelShape(YearConnectionItem item)
    {
        // The width equals NodeLabelWidth, which is also the text's MaxWidth, so wrapped names
        // stay inside the strip that PlacePrimaryNode centres under the photo.
        return new RadDiagramShape
        {
            Style = _transparentShapeStyle,
            Content = BuildNodeLabel(item),
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = NodeLabelWidth,
            Height = 34,
        };
    }

    /// <summary>
    /// The chip is 136 units wide with a font size of 136·0.28 ≈ 38. Its position centres it on the
    /// origin, which is the point that ring coordinates are measured from.
    /// </summary>
    private RadDiagramShape BuildCenterShape(int year)
    {
        const double size = 136;
        var ellipse = new Ellipse
        {
            Width = size, Height = size,
            Stroke = new SolidColorBrush(_centerRingColor),
            StrokeThickness = 2.5,
            Fill = new SolidColorBrush(Color.FromArgb(48, 0x1A, 0xBC, 0x9C)),
            IsHitTestVisible = false
        };
        var text = new TextBlock
        {
            Text = year.ToString(),
            FontSize = size * 0.28,
            FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(Color.FromRgb(0xE0, 0xF8, 0xF4)),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        var root = new Grid { Width = size, Height = size };
        root.Children.Add(ellipse);
        root.Children.Add(text);

        var shape = new RadDiagramShape
        {
            Style = _transparentShapeStyle,
            Content = root,
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = size,
            Height = size,
            Position = new Point(-size / 2, -size / 2)
        };
        return shape;
    }

    /// <summary>
    /// Genre items get an icon circle and all other types get an image circle. The hover scale is
    /// applied to the root, so the background circle and the photo grow together.
    /// </summary>
    private (Grid root, Border photo) BuildNodeCircle(YearConnectionItem item, Color borderColor)
    {
        // Diameter-64 photo circle with a subtle enlargement on hover.
        Border photo = item.ConnectionType == YearConnectionType.Genre
            ? BuildGenreCircle(item, NodeSize)
            : BuildImageCircle(item, NodeSize);
        photo.BorderBrush = new SolidColorBrush(borderColor);
        photo.BorderThickness = new Thickness(2.5);
        ToolTipService.SetToolTip(photo, item.DisplayName + " · " + item.TrackCount + " tracks");
        ToolTipService.SetShowDuration(photo, 8000);
        photo.Cursor = Cursors.Hand;
        var capturedItem = item;
        // Preview handling with Handled set to true stops the click before the diagram handles it,
        // and the item is passed to OnNodeClicked.
        photo.PreviewMouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            OnNodeClicked?.Invoke(capturedItem);
        };

        // Sits behind the photo, so transparent parts of an image or a missing image show a filled
        // circle.
        var bgCircle = new Ellipse { Width = NodeSize, Height = NodeSize, Fill = StyleHelper.ThumbnailBottomColor };
        var root = new Grid
        {
            Width = NodeSize,
            Height = NodeSize,
            RenderTransformOrigin = new Point(0.5, 0.5),
            RenderTransform = new ScaleTransform(1.0, 1.0),
        };
        root.Children.Add(bgCircle);
        root.Children.Add(photo);
        // Gets back the transform assigned above, so the hover handlers can animate it.
        var scale = (ScaleTransform)root.RenderTransform;

        root.MouseEnter += (_, _) =>
        {
            scale.BeginAnimation(ScaleTransform.ScaleXProperty,
                new DoubleAnimation(1.0, 1.08, TimeSpan.FromMilliseconds(130))
                { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
            scale.BeginAnimation(ScaleTransform.ScaleYProperty,
                new DoubleAnimation(1.0, 1.08, TimeSpan.FromMilliseconds(130))
                { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
        };
        root.MouseLeave += (_, _) =>
        {
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1.08, 1.0, TimeSpan.FromMilliseconds(110)));
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1.08, 1.0, TimeSpan.FromMilliseconds(110)));
        };

        return (root, photo);
    }

    /// <summary>
    /// Artists use the artist converter. Labels and any other type passed in use the file-path
    /// converter. A null path becomes an empty string before conversion, and a result that is not
    /// an ImageSource leaves the brush with no image.
    /// </summary>
    private static Border BuildImageCircle(YearConnectionItem item, double size)
    {
        ImageSource? img = item.ConnectionType switch
        {
            YearConnectionType.Artist =>
                _artistImageConverter.Convert(item.ArtistPicturePath ?? string.Empty, typeof(BitmapImage), null, null) as ImageSource,
            _ => _labelImageConverter.Convert(item.LabelPicturePath ?? string.Empty, typeof(BitmapImage), null, null) as ImageSource,
        };
        // UniformToFill crops the image to cover the square. The 999 corner radius is larger than
        // half the size, so the Border is drawn as a circle.
        var brush = new ImageBrush
        {
            ImageSource = img,
            Stretch = Stretch.UniformToFill,
            RelativeTransform = new ScaleTransform(1.0, 1.0, 0.5, 0.5)
        };
        return new Border
        {
            Width = size, Height = size,
            CornerRadius = new CornerRadius(999),
            ClipToBounds = true,
            Background = brush,
            HorizontalAlignment = HorizontalAlignment.Center
        };
    }

    /// <summary>
    /// Genre nodes show a fixed glyph on a translucent fill instead of a picture.
    /// </summary>
    private static Border BuildGenreCircle(YearConnectionItem item, double size)
    {
        var tag = new TextBlock
        {
            Text = "\uE8D6",
            FontFamily = new FontFamily("Segoe Fluent Icons"),
            FontSize = size * 0.42,
            Foreground = new SolidColorBrush(Color.FromArgb(0xCC, 0xB0, 0xC0, 0xE0)),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        var border = new Border
        {
            Width = size, Height = size,
            CornerRadius = new CornerRadius(999),
            ClipToBounds = true,
            Background = new SolidColorBrush(Color.FromArgb(0x50, 0x27, 0xAE, 0x60)),
            HorizontalAlignment = HorizontalAlignment.Center,
            Child = tag,
        };
        return border;
    }

    /// <summary>
    /// The name wraps up to NodeLabelWidth and trims with an ellipsis when it overflows.
    /// </summary>
    private FrameworkElement BuildNodeLabel(YearConnectionItem item)
    {
        var name = new TextBlock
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
            Cursor = Cursors.Hand,
        };
        // Clicking the name is as clickable as the photo circle - wire the same drill-down.
        var capturedItem = item;
        // Marking the event handled stops the click before the diagram handles it.
        name.PreviewMouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            OnNodeClicked?.Invoke(capturedItem);
        };
        return name;
    }

    /// <summary>
    /// Adds one row for each type in YearConnectionColors.Map, in that map's order, whether or not
    /// the graph has a group for it. Hidden types get a grey dot and dimmed text.
    /// </summary>
    private void BuildLegend()
    {
        foreach (var (type, color) in YearConnectionColors.Map)
        {
            bool isActive = !_deactivatedTypes.Contains(type);

            // Count = rendered items, plus "of N" when overflow was trimmed.
            YearConnectionGroup? group = null;
            // Only the first group with a matching type is used for the counts.
            foreach (var g in _graph.Groups) { if (g.ConnectionType == type) { group = g; break; } }

            var dot = new Ellipse
            {
                Width = 10, Height = 10,
                Fill = isActive
                    ? new SolidColorBrush(color)
                    : new SolidColorBrush(Color.FromArgb(0x55, 0x88, 0x88, 0x88)),
                Margin = new Thickness(0, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center,
            };

            // A type with no group shows only its title. With Count 12 and TotalCount 40 the row
            // reads "ARTISTS  12 of 40", and when the totals match it reads "ARTISTS  12".
            string countText = ConnectionTypeTitle(type);
            if (group != null)
                countText = group.TotalCount > group.Count
                    ? $"{countText}  {group.Count} of {group.TotalCount}"
                    : $"{countText}  {group.Count}";
            var countLabel = new TextBlock
            {
                Text = countText,
                FontSize = 10,
                Foreground = isActive
                    ? new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB8))
                    : new SolidColorBrush(Color.FromArgb(0x55, 0xB0, 0xB0, 0xB8)),
                VerticalAlignment = VerticalAlignment.Center,
            };

            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 2, 0, 2),
                Cursor = Cursors.Hand,
            };
            panel.Children.Add(dot);
            panel.Children.Add(countLabel);

            var capturedType = type;
            // Remove returns false when the type was not hidden, and the type is then added, so
            // each click flips it. Render then rebuilds the legend, which discards this panel.
            panel.PreviewMouseLeftButtonDown += (_, e) =>
            {
                e.Handled = true;
                if (!_deactivatedTypes.Remove(capturedType))
                    _deactivatedTypes.Add(capturedType);
                Render();
            };

            LegendPanel.Children.Add(panel);
        }
    }

    /// <summary>
    /// The prefix keeps ids from different types apart, so artist 5 and genre 5 become "a:5" and
    /// "g:5". Other types return null and are not registered.
    /// </summary>
    private static string? NodeKey(YearConnectionItem item) => item.ConnectionType switch
    {
        YearConnectionType.Artist => $"a:{item.ArtistId}",
        YearConnectionType.Genre => $"g:{item.GenreId}",
        YearConnectionType.Label => $"l:{item.LabelId}",
        _ => null,
    };

    /// <summary>
    /// The upper-case plural is used in legend rows. ConnectionTypeLabel gives the singular form
    /// used in line tooltips.
    /// </summary>
    private static string ConnectionTypeTitle(YearConnectionType type) => type switch
    {
        YearConnectionType.Artist => "ARTISTS",
        YearConnectionType.Genre => "GENRES",
        YearConnectionType.Label => "LABELS",
        _ => type.ToString(),
    };

    private static string ConnectionTypeLabel(YearConnectionType type) => type switch
    {
        YearConnectionType.Artist => "Artist",
        YearConnectionType.Genre => "Genre",
        YearConnectionType.Label => "Label",
        _ => type.ToString(),
    };

    /// <summary>
    /// Moves each colour channel 45% of the way toward 255 and keeps alpha. For example, 0x1A (26)
    /// becomes 26 + 229·0.45 = 129.05, which the byte cast truncates to 129.
    /// </summary>
    private static Color BrightenColor(Color c) =>
        Color.FromArgb(c.A, (byte)(c.R + (255 - c.R) * 0.45), (byte)(c.G + (255 - c.G) * 0.45), (byte)(c.B + (255 - c.B) * 0.45));
}
