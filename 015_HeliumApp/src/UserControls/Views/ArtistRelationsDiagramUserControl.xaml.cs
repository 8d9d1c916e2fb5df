using Helium.App.Converters;
using Helium.App.Helpers;
using Helium.App.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using Helium.Abstractions.Types;
using ArtistRelationGroupModel = Helium.App.ViewModels.ArtistRelationGroup;


namespace Helium.App.UserControls.Views;

public partial class ArtistRelationsDiagramUserControl : HelpBaseUserControl
{
    const double CenterSize = 88, NodeSize = 64, NodeLabelWidth = 80;
    const double NodeShapeSize = NodeSize;

    // Intentional design constants, NOT derived from NodeSize:
    // Inner ring is capped so spokes stay around the center; every group's nodes
    // beyond the cap spill onto a larger concentric ring.
    const int InnerRingCap = 7;
    const double MinRingRadius = 300;
    const double NodeSlotWidth = 90;
    // Outer ring sits next to the inner ring.
    const double OuterRingGap = 84;
    // Secondary ring sits ~178px outside the outermost ring, leaving room for the wire.
    const double SecondaryGap = 94;
    // Scatter outer ring nodes along the radius (per-node offset derived at render time).
    const double OuterRingJitter = NodeSize * 0.6;

    // Secondary connections are computed from direct relations, but we cap the
    // displayed depth so the diagram doesn't explode into hundreds of nodes.
    const int MaxExpansionDepth = 3;

    static readonly ArtistImageWithFallbackConverter _imageConverter = new();

    // Teal border — same regardless of what profession the center artist has.
    static readonly Color _centerRingColor = Color.FromRgb(104, 155, 200);

    readonly HashSet<HeliumRelationTypes> _deactivatedTypes = [];
    readonly ArtistRelationsGraph _graph = new();
    readonly Dictionary<int, RadDiagramShape> _nodeShapes = [];

    // Style giving transparent shape chrome, loaded once from the control's resources.
    readonly Style _transparentShapeStyle;

    /// <summary>
    /// The first data set is kept so the Reset button can restore it after exploration.
    /// </summary>
    ObservableCollection<ArtistRelationGroupModel>? _originalGroups;
    ArtistRelationItem? _originalCenter;

    /// <summary>
    /// Color used to highlight names and the central artist card across the
    /// diagram — matches the app's VS2013 accent blue (links, active tabs,
    /// filter checkboxes).
    /// </summary>
    static Color NodeNameColor => VisualStudio2013Palette.Palette.MarkerColor;

    public Action<ArtistRelationItem>? OnNodeClicked { get; set; }

    /// <summary>
    /// Returns <c>true</c> if <paramref name="artistId"/> is present anywhere in the graph (center or any node).
    /// </summary>
    public bool ContainsArtist(int artistId) => _graph.ContainsArtist(artistId);

    /// <summary>ArtistId of the current diagram center, or <c>0</c> if no data is set.</summary>
    public int CenterArtistId => _graph.CenterArtistId;

    public ArtistRelationsDiagramUserControl()
    {
        InitializeComponent();
        // The style is read once after InitializeComponent, because the XAML resources exist only
        // after that call.
        _transparentShapeStyle = (Style)Resources["TransparentShapeStyle"];
    }

    /// <summary>
    /// Loads the initial set of relation groups for <paramref name="centerArtist"/>. Call this
    /// once before any <see cref="ExpandArtist"/> calls.
    /// </summary>
    /// <param name="groups">Direct relation groups of the center artist.</param>
    /// <param name="centerArtist">The artist at the center of the diagram.</param>
    public void SetData(ObservableCollection<ArtistRelationGroupModel> groups, ArtistRelationItem centerArtist)
    {
        _originalGroups = groups;
        _originalCenter = centerArtist;
        _graph.SetData(groups, centerArtist);
        Render();
    }

    /// <summary>
    /// Expands a clicked node with its relation groups and redraws the diagram
    /// if the graph changed.
    /// </summary>
    /// <param name="clickedArtistId">ArtistId of the node the user selected.</param>
    /// <param name="newGroups">Relation groups of the clicked artist.</param>
    public void ExpandArtist(int clickedArtistId, List<ArtistRelationGroupModel> newGroups)
    {
        // A false result means the graph did not change, so the costly full redraw is skipped.
        if (!_graph.ExpandArtist(clickedArtistId, newGroups))
            return;

        Render();
    }

    /// <summary>
    /// Replaces an existing node's <see cref="ArtistRelationItem"/> with a new object
    /// while preserving its position, connection, and label in the diagram.
    /// Used after a full artist fetch adds richer data (tags, plays, etc.).
    /// </summary>
    public void UpdateNodeItem(int artistId, ArtistRelationItem newItem)
    {
        // The diagram is not redrawn here, so the new item only shows after the next Render.
        _graph.UpdateNodeItem(artistId, newItem);
    }

    /// <summary>
    /// Re-centers the diagram on an artist that is already a node in the graph,
    /// preserving that node's relationship data as the new epicenter's direct
    /// relations, so the user can keep exploring from the new center.
    /// </summary>
    public void RecenterOn(int artistId)
    {
        if (!_graph.RecenterOn(artistId))
            return;

        Render();
    }

    private void ResetDiagramButton_Click(object sender, RoutedEventArgs e)
    {
        // Toggles are cleared before SetData, so the reset redraw shows all relation types.
        _deactivatedTypes.Clear();

        // The stored originals come only from SetData. A reset therefore returns to the first
        // loaded center, discarding any RecenterOn and ExpandArtist changes.
        if (_originalGroups != null && _originalCenter != null)
            SetData(_originalGroups, _originalCenter);
    }

    #region Rendering

    void Render()
    {
        // Everything is cleared before rebuilding, because _nodeShapes doubles as the "already on
        // the diagram" set for the level expansion below.
        RelationsDiagram.Clear();
        LegendPanel.Children.Clear();
        _nodeShapes.Clear();

        ResetDiagramButton.Visibility = Visibility.Hidden;

        var centerNode = _graph.GetNode(_graph.CenterArtistId);
        if (centerNode?.Groups == null)
        {
            // This runs at Background priority, so AutoFit runs after the cleared diagram has been
            // laid out rather than against stale bounds.
            Dispatcher.InvokeAsync(() => RelationsDiagram.AutoFit(new Thickness(60), animate: true), DispatcherPriority.Background);
            return;
        }

        var shapes = new List<RadDiagramShape>();
        var connections = new List<RadDiagramConnection>();
        double centerDiameter = ComputeCenterDiameter();
        RadDiagramShape centerShape = BuildCenterShape(centerNode.Item, centerDiameter);

        // Effective groups: the center's groups that have artists, filtered by
        // the user's relation-type toggles.
        var effectiveGroups = new List<ArtistRelationGroupModel>();
        foreach (var group in centerNode.Groups)
        {
            if (group.Artists == null || group.Artists.Count == 0) continue;
            if (_deactivatedTypes.Contains(group.RelationType)) continue;
            effectiveGroups.Add(group);
        }

        // With every type switched off, the legend and the center are still drawn, so the user can
        // turn types back on.
        if (effectiveGroups.Count == 0)
        {
            BuildLegend();
            AddTodiagram(connections, shapes, centerShape, 0);
            ScheduleAutoFit();
            return;
        }

        // Cap the inner ring at InnerRingCap per group; anything beyond spills
        // onto a larger concentric ring so the spokes near the center aren't drowned.
        int innerCount = 0;
        foreach (var group in effectiveGroups)
            innerCount += Math.Min(group.Artists.Count, InnerRingCap);

        // The ring circumference must hold innerCount slots of NodeSlotWidth, and the radius never
        // drops below MinRingRadius. For example, 3 groups of 7 give 21 × 90 / 2π ≈ 300.8, just
        // above the 300 floor.
        double innerRadius = Math.Max(MinRingRadius, innerCount * NodeSlotWidth / (2 * Math.PI));

        int outerCount = 0;
        foreach (var group in effectiveGroups)
            outerCount += Math.Max(0, group.Artists.Count - InnerRingCap);

        double outerRingRadius = innerRadius + OuterRingGap;
        // This radius is sized only by the overflow count, so a large overflow can push the outer
        // lane beyond innerRadius + OuterRingGap. For example, 30 overflow nodes give 30 × 90 / 2π
        // ≈ 429.7.
        double outerRadius = outerCount > 0
            ? outerCount * NodeSlotWidth / (2 * Math.PI)
            : outerRingRadius;
        // The outer lane is never closer than OuterRingGap to the inner ring. With innerRadius 300
        // and no large overflow, this gives 384.
        double outerLaneRadius = Math.Max(outerRingRadius, outerRadius);

        // Track node positions so the secondary ring can connect w/o overlaps.
        var nodePositions = new Dictionary<int, Point>();

        // The first group starts at the top of the circle, because WPF's y axis points down and
        // −π/2 is straight up.
        double angleCursor = -Math.PI / 2;
        // outerIndex runs across all groups rather than per group, so the jitter sequence does not
        // restart at each sector.
        int outerIndex = 0;
        foreach (var group in effectiveGroups)
        {
            Color groupColor = RelationColors.For(group.RelationType);
            int innerTake = Math.Min(group.Artists.Count, InnerRingCap);
            int overflow = group.Artists.Count - innerTake;

            // Each group gets a slice of the full circle in proportion to its inner-ring share.
            // For example, a group with 7 of 21 inner nodes gets 2π/3. Its overflow nodes reuse
            // the same slice, so every relation type stays in one sector.
            double innerSpan = innerCount > 0 ? (innerTake / (double)innerCount) * 2 * Math.PI : 0;
            // innerTake is at least 1 here, because empty groups were filtered out above, so the
            // division is defined.
            double innerAngleStep = innerSpan / innerTake;
            // The half-step offset centers the nodes inside the slice, so neighbouring groups do
            // not share a node angle at their boundary.
            double innerStartAngle = angleCursor + innerAngleStep / 2;
            for (int i = 0; i < innerTake; i++)
            {
                double angle = innerStartAngle + i * innerAngleStep;
                PlacePrimaryNode(centerShape, group.Artists[i], groupColor, innerRadius, angle, shapes, connections, nodePositions);
            }

            if (overflow > 0)
            {
                // Outer ring: spread the overflow across the group's span and
                // scatter each node along the radius to remove the visible
                // perfect outer ring shape.
                double outerStep = innerSpan / overflow;
                // The overflow uses its own step over the same span. It is half-step centered like
                // the inner nodes, so the two rings can interleave.
                double outerStart = angleCursor + outerStep / 2;

                for (int i = 0; i < overflow; i++)
                {
                    double angle = outerStart + i * outerStep;
                    // The sine keeps each radial offset within ±OuterRingJitter (±38.4 px). The
                    // offset depends only on outerIndex, so the same data renders the same scatter
                    // on every redraw.
                    double jitter = Math.Sin(outerIndex * 2.399963d) * OuterRingJitter;
                    PlacePrimaryNode(centerShape, group.Artists[innerTake + i], groupColor, outerLaneRadius + jitter, angle, shapes, connections, nodePositions);
                    outerIndex++;
                }
            }

            angleCursor += innerSpan;
        }

        BuildLegend();

        // ------------------------------------------------------------
        // Phase 3 — secondary / tertiary / quaternary rings (multi-level)
        // ------------------------------------------------------------
        // Each new level forms a concentric ring around the previous one.
        // Levels with no qualifying neighbours simply stop the chain.
        // The ring at level N is anchored at radius outerLaneRadius + N * (OuterRingGap + SecondaryGap).

        bool anyExpanded = false;
        var prevLevelPositions = nodePositions;
        for (int level = 1; level <= MaxExpansionDepth; level++)
        {
            // Each level moves out by OuterRingGap + SecondaryGap (178 px). For example, with
            // outerLaneRadius 384, level 1 sits at 562 and level 2 at 740.
            double ringRadius = outerLaneRadius + level * (OuterRingGap + SecondaryGap);
            var newPositions = new Dictionary<int, Point>();

            foreach (var (parentId, parentPos) in prevLevelPositions)
            {
                var parentNode = _graph.GetNode(parentId);
                if (parentNode?.Groups == null) continue;

                // This flag is set whenever a placed node has loaded groups, even if all of its
                // neighbours are already shown. The Reset button therefore appears as soon as any
                // node has been expanded.
                anyExpanded = true;
                // The fan is aimed along the parent's direction from the origin, where the center
                // shape sits, so children point away from the middle.
                double parentAngle = Math.Atan2(parentPos.Y, parentPos.X);

                // Collect the parent's neighbours that are not on the diagram yet:
                // they emanate in a fan pointing away from their parent.
                var candidates = new List<(ArtistRelationItem item, Color color)>();
                foreach (var parentGroup in parentNode.Groups)
                {
                    if (parentGroup.Artists == null) continue;
                    Color parentColor = RelationColors.For(parentGroup.RelationType);

                    foreach (var parentItem in parentGroup.Artists)
                    {
                        // _nodeShapes is filled inside MakeCircleShape, so an artist placed on any
                        // earlier ring or level is skipped here. This is why _nodeShapes must be
                        // cleared at the start of Render.
                        if (_nodeShapes.ContainsKey(parentItem.ArtistId)) continue;
                        if (parentItem.ArtistId == _graph.CenterArtistId) continue;
                        // A relation type switched off in the legend also hides indirect relations
                        // of that type.
                        if (_deactivatedTypes.Contains(parentGroup.RelationType)) continue;

                        candidates.Add((parentItem, parentColor));
                    }
                }

                // The parent needs a registered shape as the connection source. Artists with
                // ArtistId ≤ 0 never get one, so they cannot sprout children.
                if (candidates.Count == 0 || !_nodeShapes.TryGetValue(parentId, out var parentShape)) continue;

                // The angular span is roughly the arc length needed for the candidates divided by
                // the radius, capped at a half circle. For example, 4 candidates at radius 562
                // give 360 / 562 ≈ 0.64 rad.
                double span = Math.Min(Math.PI, candidates.Count * NodeSlotWidth / ringRadius);
                double startAngle = parentAngle - span / 2;
                // A single candidate gets step 0 and sits exactly on the parent's angle. Otherwise
                // the first and last candidates mark the ends of the span.
                double step = candidates.Count > 1 ? span / (candidates.Count - 1) : 0;

                for (int i = 0; i < candidates.Count; i++)
                {
                    var (item, color) = candidates[i];
                    // This checks again because the same artist can appear in several of the
                    // parent's groups. It is registered by the time its second entry is reached.
                    if (_nodeShapes.ContainsKey(item.ArtistId)) continue;

                    double angle = startAngle + i * step;
                    double px = ringRadius * Math.Cos(angle);
                    double py = ringRadius * Math.Sin(angle);

                    var (shape, photoBorder, photoGrid) = MakeCircleShape(item, color);
                    // Shape positions are top-left corners, so half the node size is subtracted to
                    // center the circle on (px, py).
                    shape.Position = new Point(px - NodeSize / 2, py - NodeSize / 2);
                    shape.ZIndex = 1;
                    shapes.Add(shape);

                    var label = MakeLabelShape(item);
                    // The label is centered horizontally and placed 3 px below the bottom edge of
                    // the circle.
                    label.Position = new Point(px - (NodeLabelWidth / 2), py + (NodeSize / 2) + 3);
                    label.ZIndex = 1;
                    shapes.Add(label);

                    var secConn = new RadDiagramConnection
                    {
                        Source = parentShape,
                        Target = shape,
                        IsManipulationEnabled = false
                    };
                    // Indirect links are fainter and thinner than the direct spokes (0.4 opacity
                    // against 0.5, and 1 against 1.2 thickness). The hover state restores these
                    // exact values on leave.
                    secConn.Stroke = new SolidColorBrush(color) { Opacity = 0.4 };
                    secConn.StrokeThickness = 1;
                    secConn.SourceCapType = CapType.None;
                    secConn.TargetCapType = CapType.None;
                    secConn.ZIndex = 0;
                    ToolTipService.SetToolTip(secConn, ConnectorTooltip(item));
                    ToolTipService.SetShowDuration(secConn, 6000);
                    ((UIElement)secConn).MouseEnter += (_, _) =>
                    {
                        secConn.Stroke = new SolidColorBrush(color) { Opacity = 0.85 };
                        secConn.StrokeThickness = 1.6;
                        photoBorder.BorderBrush = new SolidColorBrush(BrightenColor(color));
                        photoBorder.BorderThickness = new Thickness(3.5);
                    };
                    ((UIElement)secConn).MouseLeave += (_, _) =>
                    {
                        secConn.Stroke = new SolidColorBrush(color) { Opacity = 0.4 };
                        secConn.StrokeThickness = 1;
                        photoBorder.BorderBrush = new SolidColorBrush(color);
                        photoBorder.BorderThickness = new Thickness(2.5);
                    };
                    // Hovering either the wire or the photo highlights both together, so the node
                    // and its connection read as one.
                    photoGrid.MouseEnter += (_, _) =>
                    {
                        secConn.Stroke = new SolidColorBrush(color) { Opacity = 0.85 };
                        secConn.StrokeThickness = 1.6;
                        photoBorder.BorderBrush = new SolidColorBrush(BrightenColor(color));
                        photoBorder.BorderThickness = new Thickness(3.5);
                    };
                    photoGrid.MouseLeave += (_, _) =>
                    {
                        secConn.Stroke = new SolidColorBrush(color) { Opacity = 0.4 };
                        secConn.StrokeThickness = 1;
                        photoBorder.BorderBrush = new SolidColorBrush(color);
                        photoBorder.BorderThickness = new Thickness(2.5);
                    };
                    connections.Add(secConn);

                    newPositions[item.ArtistId] = new Point(px, py);
                }
            }

            prevLevelPositions = newPositions;
            // The chain stops at the first level that adds no nodes, even before MaxExpansionDepth
            // is reached.
            if (prevLevelPositions.Count == 0) break;
        }

        if (anyExpanded)
        {
            ResetDiagramButton.Visibility = Visibility.Visible;
        }

        AddTodiagram(connections, shapes, centerShape, 0);
        ScheduleAutoFit();
    }

    void PlacePrimaryNode(
        RadDiagramShape centerShape,
        ArtistRelationItem item,
        Color groupColor,
        double radius,
        double angle,
        List<RadDiagramShape> shapes,
        List<RadDiagramConnection> connections,
        Dictionary<int, Point> positions)
    {
        double px = radius * Math.Cos(angle);
        double py = radius * Math.Sin(angle);

        var (shape, photoBorder, photoGrid) = MakeCircleShape(item, groupColor);
        shape.Position = new Point(px - NodeSize / 2, py - NodeSize / 2);
        shapes.Add(shape);

        var label = MakeLabelShape(item);
        label.Position = new Point(px - (NodeLabelWidth / 2), py + (NodeSize / 2) + 3);
        shapes.Add(label);

        var conn = new RadDiagramConnection
        {
            Source = centerShape,
            Target = shape,
            IsManipulationEnabled = false
        };
        conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 };
        conn.StrokeThickness = 1.2;
        conn.SourceCapType = CapType.None;
        conn.TargetCapType = CapType.None;

        ToolTipService.SetToolTip(conn, ConnectorTooltip(item));
        ToolTipService.SetShowDuration(conn, 6000);
        ((UIElement)conn).MouseEnter += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 1 };
            conn.StrokeThickness = 2;
            photoBorder.BorderBrush = new SolidColorBrush(BrightenColor(groupColor));
            photoBorder.BorderThickness = new Thickness(3.5);
        };
        ((UIElement)conn).MouseLeave += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 };
            conn.StrokeThickness = 1.2;
            photoBorder.BorderBrush = new SolidColorBrush(groupColor);
            photoBorder.BorderThickness = new Thickness(2.5);
        };
        photoGrid.MouseEnter += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 1 };
            conn.StrokeThickness = 2;
            photoBorder.BorderBrush = new SolidColorBrush(BrightenColor(groupColor));
            photoBorder.BorderThickness = new Thickness(3.5);
        };
        photoGrid.MouseLeave += (_, _) =>
        {
            conn.Stroke = new SolidColorBrush(groupColor) { Opacity = 0.5 };
            conn.StrokeThickness = 1.2;
            photoBorder.BorderBrush = new SolidColorBrush(groupColor);
            photoBorder.BorderThickness = new Thickness(2.5);
        };

        connections.Add(conn);
        positions[item.ArtistId] = new Point(px, py);
    }

    void AddTodiagram(List<RadDiagramConnection> connections, List<RadDiagramShape> shapes, RadDiagramShape centerShape, int zIndexBoost)
    {
        // Connections always at z=0, shapes always at z>=1, center on top.
        foreach (var con in connections) { con.ZIndex = 0; RelationsDiagram.AddConnection(con, false); }
        // Labels and nodes are raised to at least z 1, so wires (z 0) never draw over them. The
        // center is added last at z 2 or higher, so it stays on top.
        foreach (var shape in shapes) { if (shape.ZIndex < 1) shape.ZIndex = 1; RelationsDiagram.AddShape(shape, null, false); }
        centerShape.ZIndex = 2 + zIndexBoost;
        RelationsDiagram.AddShape(centerShape, null, false);
    }

    void ScheduleAutoFit() => Dispatcher.InvokeAsync(() => RelationsDiagram.AutoFit(new Thickness(60), animate: true), DispatcherPriority.Background);

    (RadDiagramShape shape, Border photo, Grid grid) MakeCircleShape(ArtistRelationItem item, Color groupColor)
    {
        var (grid, photo) = BuildArtistCircle(item, groupColor);
        var shape = new RadDiagramShape
        {
            Style = _transparentShapeStyle,
            Content = grid,
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = NodeSize,
            Height = NodeSize
        };
        // Only positive ids are registered. Nodes without an id are neither deduplicated nor
        // clickable, and they cannot act as a connection parent.
        if (item.ArtistId > 0)
            _nodeShapes[item.ArtistId] = shape;
        return (shape, photo, grid);
    }

    RadDiagramShape MakeLabelShape(ArtistRelationItem item) => new()
    {
        Style = _transparentShapeStyle,
        Content = BuildArtistLabel(item),
        IsResizingEnabled = false,
        IsDraggingEnabled = false,
        Width = 80,
        Height = 34,
    };

    RadDiagramShape BuildCenterShape(ArtistRelationItem artist, double diameter) =>
        new()
        {
            Style = _transparentShapeStyle,
            Content = BuildCenterCard(artist),
            IsResizingEnabled = false,
            IsDraggingEnabled = false,
            Width = diameter,
            Height = diameter,
            // Position the center at the origin so connectors fan out in every
            // direction uniformly instead of piling up on the +X/+Y half.
            Position = new Point(-diameter / 2, -diameter / 2)
        };

    /// <summary>
    /// Builds the artist photo circle (with border + shadow). Returns the outer Grid that
    /// participates in RadDiagramShape Content hit-testing and exposes the photo Border
    /// so the caller can toggle its BorderBrush / BorderThickness on hover.
    /// </summary>
    (Grid Grid, Border Photo) BuildArtistCircle(ArtistRelationItem item, Color borderColor)
    {
        var border = BuildCircleImage(item.ArtistPicturePath, NodeShapeSize);
        border.BorderBrush = new SolidColorBrush(borderColor);
        border.BorderThickness = new Thickness(2.5);

        ToolTipService.SetToolTip(border, item.ArtistName);
        ToolTipService.SetShowDuration(border, 8000);

        // Interactive click on the node circle
        if (item.ArtistId > 0)
        {
            border.Cursor = System.Windows.Input.Cursors.Hand;
            // The item is captured per node, so each handler reports its own artist.
            var capturedItem = item;
            border.PreviewMouseLeftButtonDown += (_, e) =>
            {
                // Marking the tunnelling event as handled stops it from reaching the diagram, so a
                // click on a node does not also start a diagram selection or pan.
                e.Handled = true;
                OnNodeClicked?.Invoke(capturedItem);
            };
        }

        // The shadow ellipse sits under the photo and shows through while the image is missing or
        // transparent.
        var shadow = new Ellipse { Width = NodeShapeSize, Height = NodeShapeSize, Fill = StyleHelper.ThumbnailBottomColor };
        // The scale transform is centered on the grid, so the hover enlargement grows evenly
        // instead of from the top-left corner.
        var grid = new Grid { Width = NodeShapeSize, Height = NodeShapeSize, RenderTransformOrigin = new Point(0.5, 0.5), RenderTransform = new ScaleTransform(1, 1) };
        grid.Children.Add(shadow);
        grid.Children.Add(border);

        var scale = (ScaleTransform)grid.RenderTransform;
        grid.MouseEnter += (_, _) =>
        {
            // Each hover animation starts from fixed values, so a quick leave and re-enter jumps
            // to 1.0 before growing again.
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1.0, 1.08, TimeSpan.FromMilliseconds(130)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1.0, 1.08, TimeSpan.FromMilliseconds(130)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
        };
        grid.MouseLeave += (_, _) =>
        {
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1.08, 1.0, TimeSpan.FromMilliseconds(110)));
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1.08, 1.0, TimeSpan.FromMilliseconds(110)));
        };

        return (grid, border);
    }

    /// <summary>
    /// Artist name label rendered under each node in the accent colour.
    /// </summary>
    FrameworkElement BuildArtistLabel(ArtistRelationItem item)
    {
        var label = new TextBlock
        {
            Text = item.ArtistName,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center,
            FontSize = 10,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(NodeNameColor),
            TextTrimming = TextTrimming.CharacterEllipsis,
            TextWrapping = TextWrapping.Wrap,
            MaxWidth = NodeLabelWidth,
            Width = NodeLabelWidth,
        };

        if (item.ArtistId > 0)
        {
            label.Cursor = System.Windows.Input.Cursors.Hand;
            var capturedItem = item;
            label.PreviewMouseLeftButtonDown += (_, e) =>
            {
                e.Handled = true;
                OnNodeClicked?.Invoke(capturedItem);
            };
        }

        return label;
    }

    static FrameworkElement BuildCenterCard(ArtistRelationItem artist)
    {
        // The card uses the same diameter as the center shape, so the photo fills the shape that
        // the connections attach to.
        double squareSide = ComputeCenterDiameter();

        // Photo clipped to a circle with a teal accent ring on top.
        var photo = BuildCircleImage(artist.ArtistPicturePath, squareSide);
        var clip = new Border
        {
            Width = squareSide,
            Height = squareSide,
            CornerRadius = new CornerRadius(squareSide / 2),
            ClipToBounds = true,
            Background = new SolidColorBrush(Color.FromArgb(0x40, 0x30, 0x30, 0x36)),
            Child = photo,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        // Overlay ring: teal circle around the photo
        var ring = new Ellipse
        {
            Width = squareSide,
            Height = squareSide,
            Stroke = new SolidColorBrush(_centerRingColor),
            StrokeThickness = 2,
            Fill = Brushes.Transparent,
            IsHitTestVisible = false
        };
        var photoWithRing = new Grid { Width = squareSide, Height = squareSide };
        photoWithRing.Children.Add(clip);
        photoWithRing.Children.Add(ring);

        var label = new TextBlock
        {
            Text = artist.ArtistName,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center,
            FontSize = 13,
            FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(NodeNameColor),
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(0, 8, 0, 0),
            MaxWidth = 128
        };

        var stack = new Grid();
        stack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        stack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        Grid.SetRow(photoWithRing, 0);
        Grid.SetRow(label, 1);
        stack.Children.Add(photoWithRing);
        stack.Children.Add(label);

        return stack;
    }

    /// <summary>
    /// Returns the diagonal of the square photo box, used as the diameter
    /// of the center shape.
    /// </summary>
    static double ComputeCenterDiameter()
    {
        const double photoSquareSide = 128;

        double boxW = photoSquareSide;
        double boxH = photoSquareSide;
        // 128√2 ≈ 181.0, the diagonal of the 128 px photo box, used as the center shape's
        // diameter.
        return Math.Sqrt(boxW * boxW + boxH * boxH);
    }

    #endregion

    #region Legend

    /// <summary>
    /// Builds the legend from RelationColors.Map; clicking a row toggles
    /// that relation type on or off and redraws the diagram.
    /// </summary>
    void BuildLegend()
    {
        foreach (var (type, color) in RelationColors.Map)
        {
            // Clickable legend row with a to-be-toggled dot + type label
            bool isDeactivated = _deactivatedTypes.Contains(type);
            var dot = new Ellipse
            {
                Width = 10,
                Height = 10,
                Fill = isDeactivated
                    ? new SolidColorBrush(Color.FromArgb(0x55, 0x88, 0x88, 0x88)) // Gray out if deactivated
                    : new SolidColorBrush(color),
                Margin = new Thickness(0, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            var lbl = new TextBlock
            {
                Text = RelationTypeTitle(type),
                FontSize = 10,
                Foreground = isDeactivated
                    ? new SolidColorBrush(Color.FromArgb(0x55, 0xB0, 0xB0, 0xB8)) // Gray out text
                    : new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB8)),
                VerticalAlignment = VerticalAlignment.Center
            };

            var row = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 2, 0, 2),
                Cursor = System.Windows.Input.Cursors.Hand,
            };
            row.Children.Add(dot);
            row.Children.Add(lbl);

            var capturedType = type;
            row.PreviewMouseLeftButtonDown += (_, e) =>
            {
                e.Handled = true;
                // Remove returns false when the type was active, which turns this into a toggle in
                // one step.
                if (!_deactivatedTypes.Remove(capturedType))
                    _deactivatedTypes.Add(capturedType);
                // A full redraw also rebuilds the legend, so the dot and text colours follow the
                // new state.
                Render();
            };

            LegendPanel.Children.Add(row);
        }
    }

    static string RelationTypeTitle(HeliumRelationTypes type) => type switch
    {
        HeliumRelationTypes.GroupMembers => "GROUP MEMBERS",
        HeliumRelationTypes.MemberOf => "MEMBER OF",
        HeliumRelationTypes.Similar => "SIMILAR ARTISTS",
        HeliumRelationTypes.Aka => "ALSO KNOWN AS",
        HeliumRelationTypes.InfluencedBy => "INFLUENCED BY",
        HeliumRelationTypes.Followers => "FOLLOWERS",
        HeliumRelationTypes.SeeAlso => "SEE ALSO",
        HeliumRelationTypes.PerformedSongsBy => "PERFORMED SONGS BY",
        HeliumRelationTypes.InstrumentCredit => TranslationHelper.GetString("InsightsCreditedMusicians"),
        HeliumRelationTypes.ProductionCredit => TranslationHelper.GetString("InsightsCreditedProduction"),
        HeliumRelationTypes.TrackCredit => TranslationHelper.GetString("InsightsCreditedOn"),

        _ => type.ToString()
    };

    /// <summary>
    /// Singular relation-type label used in connector tooltips.
    /// </summary>
    static string RelationTypeTooltipLabel(HeliumRelationTypes type) => type switch
    {
        HeliumRelationTypes.GroupMembers => "Group Member",
        HeliumRelationTypes.MemberOf => "Member Of",
        HeliumRelationTypes.Similar => "Similar Artist",
        HeliumRelationTypes.Aka => "Also Known As",
        HeliumRelationTypes.InfluencedBy => "Influenced By",
        HeliumRelationTypes.Followers => "Follower",
        HeliumRelationTypes.SeeAlso => "See Also",
        HeliumRelationTypes.PerformedSongsBy => "Performed Songs By",
        HeliumRelationTypes.InstrumentCredit or HeliumRelationTypes.ProductionCredit or HeliumRelationTypes.TrackCredit => RelationTypeTitle(type),
        _ => type.ToString()
    };

    /// <summary>
    /// Formats a connector tooltip as "Type: Name (Roles)" (or just
    /// "Type: Name" when the relation type has no roles).
    /// </summary>
    static string ConnectorTooltip(ArtistRelationItem item) =>
        item.HasRoles
            ? $"{RelationTypeTooltipLabel(item.RelationType)}: {item.ArtistName} ({item.Roles})"
            : $"{RelationTypeTooltipLabel(item.RelationType)}: {item.ArtistName}";

    /// <summary>
    /// This moves each channel 45% of the way toward 255 and keeps alpha. For example, R 100
    /// becomes 100 + 155 × 0.45 = 169.75, truncated to 169. The result cannot exceed 255.
    /// </summary>
    static Color BrightenColor(Color color) => Color.FromArgb(
        color.A,
        (byte)(color.R + (255 - color.R) * 0.45),
        (byte)(color.G + (255 - color.G) * 0.45),
        (byte)(color.B + (255 - color.B) * 0.45));

    #endregion

    #region Helpers


    static Border BuildCircleImage(string? picturePath, double size)
    {
        // A null path is passed as an empty string, so the converter always receives a string.
        var img = _imageConverter.Convert(
            picturePath ?? string.Empty,
            typeof(BitmapImage), null, null) as ImageSource;

        var fillBrush = new ImageBrush
        {
            Stretch = Stretch.UniformToFill,
            RelativeTransform = new ScaleTransform(1, 1, 0.5, 0.5),
            ImageSource = img
        };

        return new Border
        {
            Width = size,
            Height = size,
            CornerRadius = new CornerRadius(999),
            ClipToBounds = true,
            Background = fillBrush,
            HorizontalAlignment = HorizontalAlignment.Center
        };
    }

    #endregion
}
