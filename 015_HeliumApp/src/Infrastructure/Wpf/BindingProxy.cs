/*
 * Exposes any object through a Data dependency property; as a Freezable it can sit in resources
 * and still take bindings.
 */
using System.Windows;

namespace Helium.App.Infrastructure.Wpf;

public class BindingProxy : Freezable
{
    /// <summary>
    /// Freezable requires this override so WPF can create copies of the proxy.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new BindingProxy();
    }

    public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
        nameof(Data), typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

    public object Data
    {
        get => GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }
}
