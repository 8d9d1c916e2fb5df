/*
 * Wraps a button and re-raises its click as Clicked, with this control as the sender and the
 * original event args.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls;

public partial class InsightsButtonUserControl
{
    public InsightsButtonUserControl()
    {
        InitializeComponent();
    }

    public event EventHandler<RoutedEventArgs> Clicked;

    private void Button_OnClick(object sender, RoutedEventArgs e)
    {
        Clicked?.Invoke(this, e);
    }
}
