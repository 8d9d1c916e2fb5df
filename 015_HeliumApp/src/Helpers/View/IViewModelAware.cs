/*
 * Generic contract for any type that holds a settable view model constrained to IViewModel.
 */
namespace Helium.App.Helpers.View;

public interface IViewModelAware<TViewModel> where TViewModel : IViewModel
{
    TViewModel ViewModel { get; set; }
}
