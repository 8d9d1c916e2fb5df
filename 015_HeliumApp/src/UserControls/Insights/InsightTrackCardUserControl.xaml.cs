/*
 * Code-behind for a track card that registers a bindable navigation command and card size as
 * dependency properties. Apart from loading its XAML layout, it adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Helium.App.UserControls.Insights;

public partial class InsightTrackCardUserControl : UserControl
{
    public static readonly DependencyProperty NavigateCommandProperty =
        DependencyProperty.Register(nameof(NavigateCommand), typeof(ICommand), typeof(InsightTrackCardUserControl));

    /// <summary>
    /// NaN is the default, so a card size that was never set differs from zero.
    /// </summary>
    public static readonly DependencyProperty CardSizeProperty =
        DependencyProperty.Register(nameof(CardSize), typeof(double), typeof(InsightTrackCardUserControl),
            new PropertyMetadata(double.NaN));

    public ICommand? NavigateCommand
    {
        get => (ICommand?)GetValue(NavigateCommandProperty);
        set => SetValue(NavigateCommandProperty, value);
    }

    public double CardSize
    {
        get => (double)GetValue(CardSizeProperty);
        set => SetValue(CardSizeProperty, value);
    }

    public InsightTrackCardUserControl()
    {
        InitializeComponent();
    }

}
