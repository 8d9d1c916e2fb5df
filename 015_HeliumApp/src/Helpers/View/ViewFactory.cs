using System;
using System.Collections.Generic;
using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers.View;

/// <summary>
/// Creates the window registered for a view model: the view model comes from the container, the window gets it as
/// its DataContext (and as ViewModel when it is IViewModelAware), and an IViewModelEventAware window hears OnLoaded
/// once it has loaded.
/// </summary>
public class ViewFactory : IViewFactory
{
    private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();

    public void Register<TViewModel, TView>()
        where TViewModel : class, IViewModel
        where TView : RadWindow
    {
        _views[typeof(TViewModel)] = typeof(TView);
    }

    public RadWindow Resolve<TViewModel>(out TViewModel viewModel, Action<TViewModel> setStateAction = null)
        where TViewModel : class, IViewModel
    {
        if (!_views.TryGetValue(typeof(TViewModel), out Type viewType))
        {
            throw new InvalidOperationException($"No view is registered for {typeof(TViewModel).Name}.");
        }

        viewModel = ServiceLocator.Instance.Resolve<TViewModel>();
        if (setStateAction != null)
        {
            viewModel.SetState(setStateAction);
        }

        var view = (RadWindow)ServiceLocator.Instance.Resolve(viewType);
        view.DataContext = viewModel;
        if (view is IViewModelAware<TViewModel> aware)
        {
            aware.ViewModel = viewModel;
        }

        if (view is IViewModelEventAware eventAware)
        {
            view.Loaded += (_, _) => eventAware.OnLoaded();
        }

        return view;
    }

    public RadWindow Resolve<TViewModel>(Action<TViewModel> setStateAction = null)
        where TViewModel : class, IViewModel
    {
        return Resolve(out TViewModel _, setStateAction);
    }

    public void ShowDialogFor<TViewModel>() where TViewModel : class, IViewModel
    {
        Resolve<TViewModel>().ShowDialog();
    }
}
