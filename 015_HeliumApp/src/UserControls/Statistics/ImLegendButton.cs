using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Helium.App.UserControls;

/// <summary>
/// A chart legend entry: a colour swatch and a title. A click toggles it between selected and
/// unselected (shown dimmed) and raises OnClicked, so the chart can show or hide its series.
/// </summary>
public class ImLegendButton : UserControl
{
    private readonly Rectangle _swatch = new Rectangle { Width = 12, Height = 12, Margin = new Thickness(0, 0, 4, 0) };
    private readonly TextBlock _text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
    private bool _unselected;

    public ImLegendButton()
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(6, 2, 6, 2) };
        panel.Children.Add(_swatch);
        panel.Children.Add(_text);
        Content = panel;
        Cursor = Cursors.Hand;
        Background = Brushes.Transparent;
        MouseLeftButtonUp += (_, _) =>
        {
            Unselected = !Unselected;
            OnClicked?.Invoke(this, EventArgs.Empty);
        };
    }

    public EventHandler OnClicked { get; set; }

    public string Text
    {
        get => _text.Text;
        set => _text.Text = value;
    }

    public Brush Fill
    {
        get => _swatch.Fill;
        set => _swatch.Fill = value;
    }

    /// <summary>
    /// True after an odd number of clicks: the entry's series is hidden.
    /// </summary>
    public bool Unselected
    {
        get => _unselected;
        set
        {
            _unselected = value;
            Opacity = value ? 0.4 : 1.0;
        }
    }
}
