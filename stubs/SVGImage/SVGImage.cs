// Stand-in for DotNetProjects.SVGImage: the SVGImage control (namespace SVGImage.SVG, also mapped to
// the XAML namespace https://github.com/dotnetprojects/SVGImage). Source names an SVG file: a pack
// path inside the application ("/Assembly;component/x.svg", "/Resources/x.svg") or a file path.
// The control draws the file's <path d="..."/> shapes (the form the desktop's icon files take),
// scaled uniformly into its area by the file's viewBox; each shape is filled with OverrideColor when
// set, else with its own fill colour (black when it names none). Other SVG elements are not drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

[assembly: XmlnsDefinition("https://github.com/dotnetprojects/SVGImage", "SVGImage.SVG")]

namespace SVGImage.SVG
{
    public class SVGImage : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(string), typeof(SVGImage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSourceChanged));

        public static readonly DependencyProperty OverrideColorProperty = DependencyProperty.Register(
            nameof(OverrideColor), typeof(Color?), typeof(SVGImage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private List<(Geometry Shape, Color Fill)> _shapes = new List<(Geometry, Color)>();
        private Rect _viewBox = Rect.Empty;

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Color? OverrideColor
        {
            get => (Color?)GetValue(OverrideColorProperty);
            set => SetValue(OverrideColorProperty, value);
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SVGImage)d).Load(e.NewValue as string);
        }

        private void Load(string source)
        {
            _shapes = new List<(Geometry, Color)>();
            _viewBox = Rect.Empty;
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            XDocument svg;
            using (Stream stream = Open(source))
            {
                svg = XDocument.Load(stream);
            }

            string[] box = ((string)svg.Root?.Attribute("viewBox"))?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (box?.Length == 4)
            {
                double[] v = box.Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                _viewBox = new Rect(v[0], v[1], v[2], v[3]);
            }

            // Every path element in the file is drawn, including those inside defs, clipPath, mask
            // or symbol, and transform attributes on paths or their groups are ignored. In SVG,
            // shapes in those elements are not drawn directly, and transforms move and scale what
            // they apply to.
            foreach (XElement path in svg.Descendants().Where(x => x.Name.LocalName == "path"))
            {
                string data = (string)path.Attribute("d");
                if (string.IsNullOrWhiteSpace(data))
                {
                    continue;
                }

                string fill = (string)path.Attribute("fill");
                Color color = Colors.Black;
                // Only the path's own fill attribute is read, so a colour given in a style
                // attribute or inherited from a parent group is not seen. A fill of "none" is
                // drawn black here, whereas in SVG such a shape is left unpainted.
                if (!string.IsNullOrEmpty(fill) && fill != "none" && ColorConverter.ConvertFromString(fill) is Color c)
                {
                    color = c;
                }

                _shapes.Add((Geometry.Parse(data), color));
            }

            if (_viewBox.IsEmpty && _shapes.Count > 0)
            {
                _viewBox = _shapes.Select(x => x.Shape.Bounds).Aggregate(Rect.Union);
            }
        }

        /// <summary>A pack path of this application, else a file.</summary>
        private static Stream Open(string source)
        {
            if (source.StartsWith("/", StringComparison.Ordinal) || source.StartsWith("pack:", StringComparison.Ordinal))
            {
                var info = Application.GetResourceStream(new Uri(source, source.StartsWith("pack:", StringComparison.Ordinal) ? UriKind.Absolute : UriKind.Relative));
                if (info != null)
                {
                    return info.Stream;
                }
            }

            return File.OpenRead(source);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_shapes.Count == 0 || _viewBox.IsEmpty || _viewBox.Width <= 0 || _viewBox.Height <= 0)
            {
                return;
            }

            double scale = Math.Min(ActualWidth / _viewBox.Width, ActualHeight / _viewBox.Height);
            double dx = (ActualWidth - _viewBox.Width * scale) / 2, dy = (ActualHeight - _viewBox.Height * scale) / 2;
            drawingContext.PushTransform(new MatrixTransform(scale, 0, 0, scale, dx - _viewBox.X * scale, dy - _viewBox.Y * scale));
            foreach (var (shape, fill) in _shapes)
            {
                drawingContext.DrawGeometry(new SolidColorBrush(OverrideColor ?? fill), null, shape);
            }

            drawingContext.Pop();
        }
    }
}
