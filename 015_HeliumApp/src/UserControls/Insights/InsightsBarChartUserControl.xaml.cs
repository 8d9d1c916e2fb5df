/*
 * Code-behind for a titled bar chart control whose items, click behaviour and subtitle visibility
 * come through dependency properties. ClickCommand and LabelClickOnly share one change callback,
 * which recomputes the read-only IsRowClickable flag. As a result, rows are clickable only when a
 * command is present and clicks are not limited to labels.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Helium.App.UserControls.Insights;

public partial class InsightsBarChartUserControl : UserControl
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(InsightsBarChartUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// Untyped IEnumerable with no default, so the items may be any sequence and start as null.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(InsightsBarChartUserControl));

    /// <summary>
    /// Each change of the command re-evaluates IsRowClickable through OnClickConfigChanged.
    /// </summary>
    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(InsightsBarChartUserControl),
            new PropertyMetadata(null, OnClickConfigChanged));

    public static readonly DependencyProperty ClickCommandParameterPathProperty =
        DependencyProperty.Register(nameof(ClickCommandParameterPath), typeof(string), typeof(InsightsBarChartUserControl),
            new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty LabelClickOnlyProperty =
        DependencyProperty.Register(nameof(LabelClickOnly), typeof(bool), typeof(InsightsBarChartUserControl),
            new PropertyMetadata(false, OnClickConfigChanged));

    /// <summary>
    /// Registered read-only, so only this class, which holds the key, can set IsRowClickable.
    /// Outside code and bindings can only read it.
    /// </summary>
    private static readonly DependencyPropertyKey IsRowClickablePropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(IsRowClickable), typeof(bool), typeof(InsightsBarChartUserControl),
            new PropertyMetadata(false));

    public static readonly DependencyProperty IsRowClickableProperty = IsRowClickablePropertyKey.DependencyProperty;

    public static readonly DependencyProperty ShowSubtitleProperty =
        DependencyProperty.Register(nameof(ShowSubtitle), typeof(bool), typeof(InsightsBarChartUserControl),
            new PropertyMetadata(false));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public IEnumerable? ItemsSource
    {
        get => (IEnumerable?)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public ICommand? ClickCommand
    {
        get => (ICommand?)GetValue(ClickCommandProperty);
        set => SetValue(ClickCommandProperty, value);
    }

    public string ClickCommandParameterPath
    {
        get => (string)GetValue(ClickCommandParameterPathProperty);
        set => SetValue(ClickCommandParameterPathProperty, value);
    }

    public bool LabelClickOnly
    {
        get => (bool)GetValue(LabelClickOnlyProperty);
        set => SetValue(LabelClickOnlyProperty, value);
    }

    public bool IsRowClickable
    {
        get => (bool)GetValue(IsRowClickableProperty);
        private set => SetValue(IsRowClickablePropertyKey, value);
    }

    public bool ShowSubtitle
    {
        get => (bool)GetValue(ShowSubtitleProperty);
        set => SetValue(ShowSubtitleProperty, value);
    }

    public InsightsBarChartUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Runs after either ClickCommand or LabelClickOnly changes and reads the current values of
    /// both, so the order in which they are set does not matter. For example, a command with
    /// LabelClickOnly false gives true. Then setting LabelClickOnly to true gives false, and
    /// clearing the command also gives false.
    /// </summary>
    private static void OnClickConfigChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is InsightsBarChartUserControl control)
        {
            control.IsRowClickable = control.ClickCommand != null && !control.LabelClickOnly;
        }
    }
}
