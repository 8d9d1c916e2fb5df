// Stand-in for Telerik UI for WPF: the input and progress controls (Telerik.Windows.Controls) - RadNumericUpDown,
// RadSlider, RadWatermarkTextBox, RadPasswordBox, RadMaskedTextInput, RadMaskedDateTimeInput, RadDatePicker,
// RadCalendar, RadColorPicker, RadProgressBar, RadCircularProgressBar, RadBusyIndicator, RadUniformGrid - built on the
// nearest WPF controls. The colour picker draws no palette: it holds SelectedColor and raises SelectedColorChanged.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadRangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        public RadRangeBaseValueChangedEventArgs(RoutedEvent routedEvent, double? oldValue, double? newValue) : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double? OldValue { get; }

        public double? NewValue { get; }
    }

    /// <summary>A text box holding a number (or none) between Minimum and Maximum, shown with NumberDecimalDigits.</summary>
    public class RadNumericUpDown : TextBox
    {
        /// <summary>
        /// This stub has no spin buttons and no SmallChange or LargeChange step, unlike Telerik's
        /// control. A value comes only from typed text or from setting Value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(double.MinValue, OnBoundsChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(double.MaxValue, OnBoundsChanged));

        public static readonly DependencyProperty IsIntegerProperty = DependencyProperty.Register(
            nameof(IsInteger), typeof(bool), typeof(RadNumericUpDown), new PropertyMetadata(false, OnBoundsChanged));

        public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register(
            nameof(NumberDecimalDigits), typeof(int), typeof(RadNumericUpDown), new PropertyMetadata(2));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(EventHandler<RadRangeBaseValueChangedEventArgs>), typeof(RadNumericUpDown));

        private bool updatingText;

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public bool IsInteger
        {
            get { return (bool)GetValue(IsIntegerProperty); }
            set { SetValue(IsIntegerProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static void OnBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var box = (RadNumericUpDown)d;
            if (!(value is double number))
                return value;
            number = Math.Max(box.Minimum, Math.Min(box.Maximum, number));
            return box.IsInteger ? Math.Round(number) : number;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadNumericUpDown)d;
            var value = (double?)e.NewValue;
            box.updatingText = true;
            box.Text = value.HasValue ? value.Value.ToString(box.IsInteger ? "F0" : "F" + box.NumberDecimalDigits, CultureInfo.CurrentCulture) : string.Empty;
            box.updatingText = false;
            box.RaiseEvent(new RadRangeBaseValueChangedEventArgs(ValueChangedEvent, (double?)e.OldValue, value));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (updatingText)
                return;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (double.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out double number))
                Value = number;
        }
    }

    public class RadSlider : Slider
    {
    }

    /// <summary>A text box showing WatermarkContent over itself while it is empty.</summary>
    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            nameof(WatermarkContent), typeof(object), typeof(RadWatermarkTextBox), new PropertyMetadata(null, (d, e) => ((RadWatermarkTextBox)d).UpdateWatermark()));

        private WatermarkAdorner adorner;

        public RadWatermarkTextBox()
        {
            TextChanged += (s, e) => UpdateWatermark();
            Loaded += (s, e) => UpdateWatermark();
        }

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }

        private void UpdateWatermark()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
                return;
            bool show = string.IsNullOrEmpty(Text) && WatermarkContent != null;
            if (show && adorner == null)
            {
                adorner = new WatermarkAdorner(this);
                layer.Add(adorner);
            }
            else if (!show && adorner != null)
            {
                layer.Remove(adorner);
                adorner = null;
            }
        }

        /// <summary>Draws the watermark content, greyed, inside the text box.</summary>
        private sealed class WatermarkAdorner : Adorner
        {
            private readonly ContentPresenter presenter;

            public WatermarkAdorner(RadWatermarkTextBox box) : base(box)
            {
                IsHitTestVisible = false;
                presenter = new ContentPresenter { Content = box.WatermarkContent, Opacity = 0.5, Margin = new Thickness(4, 2, 4, 2), VerticalAlignment = VerticalAlignment.Center };
                AddVisualChild(presenter);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => presenter;

            protected override Size MeasureOverride(Size constraint)
            {
                presenter.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                presenter.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }

    /// <summary>A password entry: WPF's PasswordBox is sealed, so this control shows one and passes on its Password and PasswordChanged.</summary>
    public class RadPasswordBox : ContentControl
    {
        private readonly PasswordBox box = new PasswordBox();

        public RadPasswordBox()
        {
            box.PasswordChanged += (s, e) => PasswordChanged?.Invoke(this, e);
            Content = box;
        }

        public event RoutedEventHandler PasswordChanged;

        public string Password
        {
            get { return box.Password; }
            set { box.Password = value; }
        }
    }

    /// <summary>A masked text entry; Value is the text.</summary>
    public class RadMaskedTextInput : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(string), typeof(RadMaskedTextInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadMaskedTextInput)d).Text = (string)e.NewValue));

        public RadMaskedTextInput()
        {
            TextChanged += (s, e) => Value = Text;
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Mask is only stored. This stub accepts any text and copies it straight to Value, while
        /// Telerik's control accepts only input that fits the mask.
        /// </summary>
        public string Mask { get; set; }
    }

    /// <summary>A date/time entry in the format of Mask; Value is the parsed date (null when the text is no date).</summary>
    public class RadMaskedDateTimeInput : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(DateTime?), typeof(RadMaskedDateTimeInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private bool updatingText;

        public RadMaskedDateTimeInput()
        {
            TextChanged += (s, e) =>
            {
                if (updatingText)
                    return;
                Value = DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date) ? date : (DateTime?)null;
            };
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The mask is used only to format Value into Text. Typed text is parsed with
        /// DateTime.TryParse in the current culture and ignores the mask, unlike Telerik's control,
        /// which reads input by its mask.
        /// </summary>
        public string Mask { get; set; }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (RadMaskedDateTimeInput)d;
            var value = (DateTime?)e.NewValue;
            string text = value.HasValue ? (string.IsNullOrEmpty(input.Mask) ? value.Value.ToString(CultureInfo.CurrentCulture) : value.Value.ToString(input.Mask, CultureInfo.CurrentCulture)) : string.Empty;
            if (input.Text == text)
                return;
            input.updatingText = true;
            input.Text = text;
            input.updatingText = false;
        }
    }

    public class RadDatePicker : DatePicker
    {
        public RadDatePicker()
        {
            SelectedDateChanged += (s, e) => SelectionChanged?.Invoke(this, e);
        }

        /// <summary>Raised when the selected date changes.</summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Only stored, and nothing here reads it. In Telerik, setting it to false hides the days
        /// of the neighbouring months in the drop-down calendar.
        /// </summary>
        public bool DisplayDatesOutsideMonth { get; set; } = true;

        public DateTime? SelectedValue
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }
    }

    public class RadCalendar : System.Windows.Controls.Calendar
    {
    }

    /// <summary>A colour chooser: SelectedColor, SelectedColorChanged and extra content below the palette.</summary>
    public class RadColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color), typeof(RadColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadColorPicker)d).SelectedColorChanged?.Invoke(d, EventArgs.Empty)));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Only stored, and nothing here reads it. In Telerik it chooses which set of colours the
        /// picker shows.
        /// </summary>
        public ColorPreset MainPalette { get; set; }

        public object AdditionalContent
        {
            get { return Content; }
            set { Content = value; }
        }

        public DataTemplate AdditionalContentTemplate
        {
            get { return ContentTemplate; }
            set { ContentTemplate = value; }
        }

        public event EventHandler SelectedColorChanged;
    }

    /// <summary>The palettes a RadColorPicker offers.</summary>
    public enum ColorPreset
    {
        Office,
        Metro,
        Paper
    }

    public class RadProgressBar : ProgressBar
    {
    }

    public partial class RadCircularProgressBar : ProgressBar
    {
        public static readonly DependencyProperty IndicatorFillProperty = DependencyProperty.Register(
            nameof(IndicatorFill), typeof(Brush), typeof(RadCircularProgressBar), new PropertyMetadata(null, (d, e) => ((RadCircularProgressBar)d).Foreground = (Brush)e.NewValue));

        public Brush IndicatorFill
        {
            get { return (Brush)GetValue(IndicatorFillProperty); }
            set { SetValue(IndicatorFillProperty, value); }
        }
    }

    /// <summary>Shows BusyContent over its content and disables it while IsBusy.</summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false, (d, e) => ((RadBusyIndicator)d).IsEnabled = !(bool)e.NewValue));

        /// <summary>
        /// BusyContent is only stored, and nothing in this stub displays it. Telerik's indicator
        /// shows it in an overlay while IsBusy is true.
        /// </summary>
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(
            nameof(BusyContent), typeof(object), typeof(RadBusyIndicator), new PropertyMetadata(null));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }
    }

    public class RadUniformGrid : UniformGrid
    {
    }
}
