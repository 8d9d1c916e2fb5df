// Stand-in for Telerik UI for WPF: RadDiagram, RadDiagramShape and RadDiagramConnection (Telerik.Windows.Controls,
// .Controls.Diagrams, Telerik.Windows.Diagrams.Core). A diagram is rendering: this is a plain stand-in - shapes sit
// on a canvas at their Position, connections are held with their ends.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    public class RadDiagram : ItemsControl
    {
        public RadDiagram()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
        }

        public bool IsBackgroundSurfaceVisible { get; set; } = true;

        public ObservableCollection<RadDiagramConnection> Connections { get; } = new ObservableCollection<RadDiagramConnection>();

        public RadDiagramShape AddShape(RadDiagramShape shape, Point? position = null, bool useTransaction = true)
        {
            if (position.HasValue)
                shape.Position = position.Value;
            // Position is copied to the canvas only once, so setting it later does not move the
            // shape as it does in Telerik. useTransaction is ignored, so no undo step is recorded.
            Canvas.SetLeft(shape, shape.Position.X);
            Canvas.SetTop(shape, shape.Position.Y);
            Panel.SetZIndex(shape, shape.ZIndex);
            Items.Add(shape);
            return shape;
        }

        public RadDiagramConnection AddConnection(RadDiagramConnection connection, bool useTransaction = true)
        {
            Connections.Add(connection);
            return connection;
        }

        public void Clear()
        {
            Items.Clear();
            Connections.Clear();
        }

        /// <summary>Fits the shapes into view, leaving the padding around them.</summary>
        public void AutoFit(Thickness padding, bool animate = false)
        {
            // This only sets Padding and runs layout. Unlike Telerik, the view is neither scaled
            // nor panned to fit the shapes, and animate is ignored.
            Padding = padding;
            UpdateLayout();
        }
    }

    public class RadDiagramShape : ContentControl
    {
        public Point Position { get; set; }

        public int ZIndex { get; set; }

        public bool IsDraggingEnabled { get; set; } = true;

        public bool IsResizingEnabled { get; set; } = true;

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke), typeof(Brush), typeof(RadDiagramShape), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness), typeof(double), typeof(RadDiagramShape), new PropertyMetadata(1d));

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
    }

    public class RadDiagramConnection : Control
    {
        public RadDiagramShape Source { get; set; }

        public RadDiagramShape Target { get; set; }

        public CapType SourceCapType { get; set; }

        public CapType TargetCapType { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }

        public int ZIndex { get; set; }

        public bool IsManipulationEnabled { get; set; } = true;
    }
}

namespace Telerik.Windows.Diagrams.Core
{
    public class BaseCollection<T> : ObservableCollection<T>
    {
        public BaseCollection()
        {
        }

        public BaseCollection(System.Collections.Generic.IEnumerable<T> items) : base(items)
        {
        }
    }

    public enum CapType
    {
        None,
        Arrow1,
        Arrow1Filled,
        Arrow2,
        Arrow2Filled,
        Arrow3,
        Arrow4,
        Arrow4Filled,
        Arrow5,
        Arrow5Filled,
        Arrow6,
        Arrow6Filled
    }
}
