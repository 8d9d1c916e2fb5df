/*
 * A small KPI tile that exposes a title, a count and a description as dependency properties so
 * XAML can bind them. Each CLR property only reads or writes its registered dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Statistics;

public partial class PlayingTrendKpiControl : UserControl
{
    /// <summary>
    /// With the default of an empty string, and 0 for Count, an unbound tile shows blank text and
    /// zero rather than null.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(
            nameof(Title),
            typeof(string),
            typeof(PlayingTrendKpiControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// Registered as int, so a bound value must convert to an integer.
    /// </summary>
    public static readonly DependencyProperty CountProperty =
        DependencyProperty.Register(
            nameof(Count),
            typeof(int),
            typeof(PlayingTrendKpiControl),
            new PropertyMetadata(0));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(
            nameof(Description),
            typeof(string),
            typeof(PlayingTrendKpiControl),
            new PropertyMetadata(string.Empty));

    public PlayingTrendKpiControl()
    {
        InitializeComponent();
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public int Count
    {
        get => (int)GetValue(CountProperty);
        set => SetValue(CountProperty, value);
    }

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
}
