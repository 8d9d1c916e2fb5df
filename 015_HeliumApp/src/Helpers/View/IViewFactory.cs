/*
 * Pairs view model types with RadWindow view types, then builds a window for a given view model
 * type on request or shows it as a dialog.
 */
using System;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers.View;

public interface IViewFactory
{
    void Register<TViewModel, TView>()
        where TViewModel : class, IViewModel
        where TView : RadWindow;

    /// <summary>
    /// This overload also hands the view model back through out; setStateAction defaults to null in
    /// both Resolve overloads.
    /// </summary>
    RadWindow Resolve<TViewModel>(out TViewModel viewModel, Action<TViewModel> setStateAction = null)
        where TViewModel : class, IViewModel;

    RadWindow Resolve<TViewModel>(Action<TViewModel> setStateAction = null)
        where TViewModel : class, IViewModel;

    void ShowDialogFor<TViewModel>() where TViewModel : class, IViewModel;
}
