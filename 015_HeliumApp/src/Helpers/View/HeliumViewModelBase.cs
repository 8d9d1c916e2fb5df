using System;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers.View;

/// <summary>
/// Base of the program's window view models: the control suite's property-change and dispose
/// support, and the IViewModel state hook the view factory and IViewModelAware windows use.
/// </summary>
public abstract class HeliumViewModelBase : ViewModelBase, IViewModel
{
    public void SetState<T>(Action<T> action) where T : class, IViewModel
    {
        action(this as T);
    }
}
