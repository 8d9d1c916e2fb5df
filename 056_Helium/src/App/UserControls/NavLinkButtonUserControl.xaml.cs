/*
 * Code-behind for a navigation link button that exposes IsSelected and ContentText for binding and
 * a settable OnSelected callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls;

public partial class NavLinkButtonUserControl : UserControl
{
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
        nameof(IsSelected),
        typeof(bool),
        typeof(NavLinkButtonUserControl),
        new FrameworkPropertyMetadata());
    
    public static readonly DependencyProperty ContentTextProperty = DependencyProperty.Register(
        nameof(ContentText),
        typeof(string),
        typeof(NavLinkButtonUserControl),
        new FrameworkPropertyMetadata());

    /// <summary>
    /// A delegate property rather than an event, so assigning it replaces any earlier handler.
    /// </summary>
    public EventHandler? OnSelected { get; set; }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }
    
    public string ContentText
    {
        get => (string)GetValue(ContentTextProperty);
        set => SetValue(ContentTextProperty, value);
    }

    public NavLinkButtonUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Raises OnSelected just as a real click does, so code can select the link; neither path sets
    /// IsSelected.
    /// </summary>
    public void DoClick()
    {
        OnSelected?.Invoke(this, EventArgs.Empty);
    }
    
    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        OnSelected?.Invoke(this, EventArgs.Empty);
    }
}
