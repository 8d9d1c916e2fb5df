// Stand-in for Telerik UI for WPF: RadCartesianChart, RadPieChart, their axes, series and behaviours
// (Telerik.Windows.Controls, .Controls.ChartView, Telerik.Charting). Charts are rendering: this is a plain stand-in -
// it draws nothing, holds what the code sets, and reads the series' data points from their items and bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Charting
{
    public enum ChartSeriesCombineMode
    {
        None,
        Cluster,
        Stack,
        Stack100
    }

    public class DataPoint
    {
        public object DataItem { get; set; }

        public RadRect LayoutSlot { get; set; }
    }

    public class CategoricalDataPoint : DataPoint
    {
        public object Category { get; set; }

        public double? Value { get; set; }
    }

    public class PieDataPoint : DataPoint
    {
        public double Value { get; set; }

        public double Percent { get; set; }
    }

    public struct RadRect
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool Contains(double x, double y)
        {
            return x >= X && x <= X + Width && y >= Y && y <= Y + Height;
        }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>Reads a data point's category or value from an item's property; XAML writes it as the property name.</summary>
    [System.ComponentModel.TypeConverter(typeof(DataPointBindingConverter))]
    public abstract class DataPointBinding
    {
        public abstract object GetValue(object instance);
    }

    /// <summary>Turns a property name written in XAML into a PropertyNameDataPointBinding.</summary>
    public class DataPointBindingConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return value is string name ? new PropertyNameDataPointBinding(name) : base.ConvertFrom(context, culture, value);
        }
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding()
        {
        }

        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override object GetValue(object instance)
        {
            return instance?.GetType().GetProperty(PropertyName)?.GetValue(instance);
        }
    }

    public abstract class Axis : Control
    {
        public string LabelFormat { get; set; }
    }

    public class LinearAxis : Axis
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }
    }

    public class CategoricalAxis : Axis
    {
    }

    public class DateTimeCategoricalAxis : CategoricalAxis
    {
    }

    public abstract class ChartSeries : Control
    {
        /// <summary>
        /// A plain property here, so a XAML binding to it fails and setting it raises no change
        /// notice, unlike Telerik, where ItemsSource is a dependency property.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }
    }

    public abstract class CartesianSeries : ChartSeries
    {
    }

    /// <summary>A series of (category, value) points read from ItemsSource through CategoryBinding and ValueBinding.</summary>
    public abstract class CategoricalSeries : CartesianSeries
    {
        public DataPointBinding CategoryBinding { get; set; }

        public DataPointBinding ValueBinding { get; set; }

        public ChartSeriesCombineMode CombineMode { get; set; }

        public IList<CategoricalDataPoint> DataPoints
        {
            get
            {
                // New points are built from ItemsSource on every read, so changes made to the
                // returned points are lost. LayoutSlot stays an empty rectangle because nothing
                // lays the points out here. Telerik's series instead keeps one collection of
                // points, and its layout fills in their slots.
                var points = new List<CategoricalDataPoint>();
                if (ItemsSource == null)
                    return points;
                foreach (object item in ItemsSource)
                {
                    object value = ValueBinding?.GetValue(item);
                    points.Add(new CategoricalDataPoint
                    {
                        DataItem = item,
                        Category = CategoryBinding?.GetValue(item),
                        Value = value == null ? (double?)null : Convert.ToDouble(value)
                    });
                }

                return points;
            }
        }
    }

    public class LineSeries : CategoricalSeries
    {
        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }

    public class AreaSeries : LineSeries
    {
        public Brush Fill { get; set; }
    }

    public class BarSeries : CategoricalSeries
    {
    }

    public enum ChartPanZoomMode
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    public abstract class ChartBehavior : DependencyObject
    {
    }

    public class ChartPanAndZoomBehavior : ChartBehavior
    {
        public ChartPanZoomMode ZoomMode { get; set; }

        public ChartPanZoomMode PanMode { get; set; }
    }

    public class LegendItem
    {
    }
}

namespace Telerik.Windows.Controls
{
    [System.Windows.Markup.ContentProperty(nameof(Series))]
    public class RadCartesianChart : Control
    {
        public Axis HorizontalAxis { get; set; }

        public Axis VerticalAxis { get; set; }

        public ObservableCollection<CartesianSeries> Series { get; } = new ObservableCollection<CartesianSeries>();

        public ObservableCollection<ChartBehavior> Behaviors { get; } = new ObservableCollection<ChartBehavior>();

        public ObservableCollection<LegendItem> LegendItems { get; } = new ObservableCollection<LegendItem>();

        public Size Zoom { get; set; } = new Size(1, 1);

        public Point PanOffset { get; set; }
    }

    /// <summary>
    /// An empty body here, with no series and no drawing, unlike Telerik's RadPieChart, which holds
    /// pie series.
    /// </summary>
    public class RadPieChart : Control
    {
    }
}
