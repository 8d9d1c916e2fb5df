/*
 * Code-behind for a circular progress control that wraps a ProgressRing, a percentage text and a
 * subtitle text. Callers drive it either with UpdateProgress or with the Progress property.
 * UpdateProgress uses a 0–1 scale and updates the text. Progress uses a 0–100 scale and leaves the
 * text alone. Each sets Maximum to match its own scale.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for ImCircularProgress.xaml
/// </summary>
public partial class ImCircularProgress
{
    /// <summary>
    /// Defaults to a DeepPink brush; OnColorPropertyChanged copies changes to the ring's
    /// IndicatorFill.
    /// </summary>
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
            control.ProgressRing.IndicatorFill = e.NewValue as Brush;
        }
    }

    public static readonly DependencyProperty SubtitleProgressTextProperty =
        DependencyProperty.Register("SubtitleProgressText", typeof(string), typeof(ImCircularProgress),
            new PropertyMetadata(string.Empty));

    public string SubtitleProgressText
    {
        get => (string)GetValue(SubtitleProgressTextProperty);
        set => SetValue(SubtitleProgressTextProperty, value);
    }

    public static readonly DependencyProperty IsIndeterminateProperty =
        DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ImCircularProgress),
            new PropertyMetadata(false));
    
    public bool IsIndeterminate
    {
        get => (bool)GetValue(IsIndeterminateProperty);
        set => SetValue(IsIndeterminateProperty, value);
    }

    private int _progress;

    public ImCircularProgress()
    {
        InitializeComponent();
        // Lets the XAML bind to this control's own dependency properties.
        DataContext = this;
    }

    public void UpdateProgress(int current, int max)
    {
        // Any exception while updating is swallowed.
        try
        {
            // A zero max leaves the display as it was, and no division happens.
            if (max == 0) return;

            double percentage = (double)current / max;
            // Example: current 3 with max 4 gives 0.75, the text "75%" and a ring value of 0.75.
            // Current 5 with max 4 shows "100%" while the ring value is 1.25.
            int percentInt = (int)(percentage * 100);

            // Clamp values
            if (percentInt > 100) percentInt = 100;
            if (percentInt < 0) percentInt = 0;

            PercentTb.Text = $"{percentInt}%";
            
            // Update Radial Bar
            ProgressRing.Value = percentage; // Full 0-1 range for animation smoothness
            ProgressRing.Maximum = 1; // Ensure max is set
        }
        catch { }
    }

    public void SetSubtitleText(string text)
    {
        SubtitleTb.Text = text;
    }

    public void ResetProgress()
    {
        // Leaves Maximum as it is; 0 is empty on either scale.
        ProgressRing.Value = 0;
        PercentTb.Text = "0%";
    }

    public void ToggleSubtitle(bool isVisible)
    {
        SubtitleTb.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    public void ActivateIndeterminate()
    {
        // Sets the ring directly; the IsIndeterminate dependency property is not changed.
        ProgressRing.IsIndeterminate = true;
        ProgressRing.IndeterminateIndicatorRatio = 0.75;
    }

    public int Progress
    {
        get => _progress;
        set
        {
            _progress = value;
            // Switches the ring to a 0–100 scale; the percentage text is not updated.
            ProgressRing.Maximum = 100;
            ProgressRing.Value = _progress;
        }
    }
}
