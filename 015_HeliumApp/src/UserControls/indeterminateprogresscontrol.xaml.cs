/*
 * Declares the bindable settings for an indeterminate progress indicator: diameter, stroke
 * thickness, brush and caption text. Their defaults are 160, 10, a deep pink brush and an empty
 * string. The class registers no change callbacks, so these values affect the display only through
 * whatever reads them.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for IndeterminateProgressControl.xaml
/// </summary>
public partial class IndeterminateProgressControl : UserControl
{
    /// <summary>
    /// InitializeComponent loads the markup, which is where the visual elements that read these
    /// properties are defined.
    /// </summary>
    public IndeterminateProgressControl()
    {
        InitializeComponent();
    }

    public static readonly DependencyProperty DiameterProperty =
        DependencyProperty.Register("Diameter", typeof(double), typeof(IndeterminateProgressControl), new PropertyMetadata(160.0));

    public double Diameter
    {
        get => (double)GetValue(DiameterProperty);
        set => SetValue(DiameterProperty, value);
    }

    /// <summary>
    /// The default brush is a single instance held in the metadata, so every control that keeps the
    /// default shares the same brush object.
    /// </summary>
    public static readonly DependencyProperty ProgressColorProperty =
        DependencyProperty.Register("ProgressColor", typeof(Brush), typeof(IndeterminateProgressControl),
            new PropertyMetadata(new SolidColorBrush(Colors.DeepPink)));
    public Brush ProgressColor
    {
        get => (Brush)GetValue(ProgressColorProperty);
        set => SetValue(ProgressColorProperty, value);
    }

    public static readonly DependencyProperty ProgressThicknessProperty =
        DependencyProperty.Register("ProgressThickness", typeof(double), typeof(IndeterminateProgressControl), new PropertyMetadata(10.0));

    public double ProgressThickness
    {
        get => (double)GetValue(ProgressThicknessProperty);
        set => SetValue(ProgressThicknessProperty, value);
    }

    public static readonly DependencyProperty IndeterminateProgressTextProperty =
        DependencyProperty.Register("IndeterminateProgressText", typeof(string), typeof(IndeterminateProgressControl), new PropertyMetadata(string.Empty));

    public string IndeterminateProgressText
    {
        get => (string)GetValue(IndeterminateProgressTextProperty);
        set => SetValue(IndeterminateProgressTextProperty, value);
    }
}
