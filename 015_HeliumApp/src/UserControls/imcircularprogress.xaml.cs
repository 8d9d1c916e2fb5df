/*
 * Provides a circular progress control that sets its own DataContext so its markup can bind to its
 * properties, and that drives a named ProgressRing and two text blocks directly. Progress can be
 * shown on two scales: UpdateProgress sets a 0 to 1 fraction with Maximum 1, while the Progress
 * property sets a 0 to 100 value with Maximum 100. Each call resets Maximum to match its own
 * scale, so the two can be mixed. ProgressColor changes are pushed to the ring's indicator fill
 * through a property callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for ImCircularProgress.xaml
/// </summary>
public partial class ImCircularProgress : UserControl
{
    private int _progress;

    public ImCircularProgress()
    {
        InitializeComponent();
        // Makes the control its own binding source, so its markup can bind directly to properties
        // such as SubtitleProgressText.
        DataContext = this;
    }

    public static readonly DependencyProperty ProgressColorProperty =
        DependencyProperty.Register("ProgressColor", typeof(Brush), typeof(ImCircularProgress),
            new PropertyMetadata(new SolidColorBrush(Colors.DeepPink), OnColorPropertyChanged));

    public Brush ProgressColor
    {
        get => (Brush)GetValue(ProgressColorProperty);
        set => SetValue(ProgressColorProperty, value);
    }

    private static void OnColorPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        if (source is ImCircularProgress control)
        {
            // A value that is not a Brush becomes null through the "as" cast.
            control.ProgressRing.IndicatorFill = e.NewValue as Brush;
        }
    }

    public static readonly DependencyProperty SubtitleProgressTextProperty =
        DependencyProperty.Register("SubtitleProgressText", typeof(string), typeof(ImCircularProgress), new PropertyMetadata(string.Empty));

    public string SubtitleProgressText
    {
        get => (string)GetValue(SubtitleProgressTextProperty);
        set => SetValue(SubtitleProgressTextProperty, value);
    }

    public static readonly DependencyProperty IsIndeterminateProperty =
        DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ImCircularProgress), new PropertyMetadata(false));

    public bool IsIndeterminate
    {
        get => (bool)GetValue(IsIndeterminateProperty);
        set => SetValue(IsIndeterminateProperty, value);
    }

    public void UpdateProgress(int current, int max)
    {
        try
        {
            // A zero maximum would divide by zero, so the call returns early and the previous
            // display stays as it was.
            if (max == 0)
            {
                return;
            }
            // For example, current 3 and max 4 give 0.75, which shows as "75%" on a ring whose
            // Maximum is 1.
            double current_position = (double)current / max;
            int current_pos_percentage = (int)(current_position * 100);
            // Only the percentage text is clamped; the ring still receives the raw fraction, such
            // as 1.5 for current 6 and max 4.
            if (current_pos_percentage > 100)
            {
                current_pos_percentage = 100;
            }
            if (current_pos_percentage < 0)
            {
                current_pos_percentage = 0;
            }
            PercentTb.Text = $"{current_pos_percentage}%";
            ProgressRing.Value = current_position;
            ProgressRing.Maximum = 1;
        }
        catch
        {

        }
    }

    public void SetSubtitleText(string text)
    {
        SubtitleTb.Text = text;
    }

    /// <summary>
    /// Maximum is left unchanged, so the scale set by the last UpdateProgress or Progress call
    /// still applies.
    /// </summary>
    public void ResetProgress()
    {
        ProgressRing.Value = 0;
        PercentTb.Text = "0%";
    }

    public void ToggleSubtitle(bool isVisible)
    {
        // Hidden rather than Collapsed keeps the subtitle's layout space, so the control does not
        // change size when the subtitle is toggled.
        SubtitleTb.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
    }

    public void ActivateIndeterminate()
    {
        ProgressRing.IsIndeterminate = true;
        ProgressRing.IndeterminateIndicatorRatio = 0.75;
    }

    /// <summary>
    /// Uses a plain field instead of a dependency property, so Progress cannot be the target of a
    /// binding.
    /// </summary>
    public int Progress
    {
        get { return _progress; }
        set
        {
            _progress = value;
            ProgressRing.Maximum = 100;
            ProgressRing.Value = _progress;
        }
    }
}
