// Stand-in for Telerik UI for WPF: RadDesktopAlert with its manager, RadOpenFileDialog (Telerik.Windows.Controls)
// and the Arc shape (Telerik.Windows.Shapes). The alert is shown in a small window at the bottom right of the work
// area for ShowDuration milliseconds; the file dialog hands on to WPF's OpenFileDialog.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows each alert in its own borderless, topmost, non-activating window that sizes to its
    /// content, moves to 8 pixels inside the bottom right corner of the work area once loaded, and
    /// is closed by a one-shot DispatcherTimer.
    /// </summary>
    public class RadDesktopAlert : HeaderedContentControl
    {
        /// <summary>How long the alert stays, in milliseconds.</summary>
        public int ShowDuration { get; set; } = 5000;

        public object Icon { get; set; }

        public Thickness IconMargin { get; set; }
    }

    public class RadDesktopAlertManager
    {
        /// <summary>
        /// The useAnimation argument is ignored, so the window just appears and disappears, unlike
        /// Telerik, which animates the alert. Every alert also goes to the same corner, so alerts
        /// shown together overlap here, where Telerik's manager stacks them.
        /// </summary>
        public void ShowAlert(RadDesktopAlert alert, bool useAnimation)
        {
            var body = new DockPanel { Margin = new Thickness(8) };
            if (alert.Icon is UIElement icon)
            {
                if (icon is FrameworkElement iconElement)
                    iconElement.Margin = alert.IconMargin;
                DockPanel.SetDock(icon, Dock.Left);
                body.Children.Add(icon);
            }

            var text = new StackPanel();
            text.Children.Add(new ContentPresenter { Content = alert.Header });
            text.Children.Add(new ContentPresenter { Content = alert.Content });
            body.Children.Add(text);

            Rect area = SystemParameters.WorkArea;
            var window = new Window
            {
                Content = body,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                ShowActivated = false,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            window.Loaded += (s, e) =>
            {
                window.Left = area.Right - window.ActualWidth - 8;
                window.Top = area.Bottom - window.ActualHeight - 8;
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(0, alert.ShowDuration)) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                window.Close();
            };
            window.Show();
            timer.Start();
        }
    }

    public class RadOpenFileDialog
    {
        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        public bool? ShowDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = Filter, InitialDirectory = InitialDirectory };
            bool? result = dialog.ShowDialog();
            if (result == true)
                FileName = dialog.FileName;

            return result;
        }
    }
}

namespace Telerik.Windows.Shapes
{
    using System.Windows.Shapes;

    /// <summary>An arc of the ellipse filling the shape's box, from StartAngle to EndAngle (degrees, clockwise from 3 o'clock).</summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            nameof(StartAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            nameof(EndAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90d, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double rx = Math.Max(0, (Width.Equals(double.NaN) ? ActualWidth : Width) - StrokeThickness) / 2;
                double ry = Math.Max(0, (Height.Equals(double.NaN) ? ActualHeight : Height) - StrokeThickness) / 2;
                var center = new Point(rx + StrokeThickness / 2, ry + StrokeThickness / 2);
                Point start = PointAt(center, rx, ry, StartAngle);
                Point end = PointAt(center, rx, ry, EndAngle);
                double sweep = EndAngle - StartAngle;
                var figure = new PathFigure { StartPoint = start, IsClosed = false };
                figure.Segments.Add(new ArcSegment(end, new Size(rx, ry), 0, Math.Abs(sweep) > 180, sweep >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private static Point PointAt(Point center, double rx, double ry, double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return new Point(center.X + rx * Math.Cos(radians), center.Y + ry * Math.Sin(radians));
        }
    }
}
