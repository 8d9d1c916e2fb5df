/*
 * Code-behind for the duplicate finder page: it builds the view model from ServiceLocator's
 * DuplicateFinderBusiness and sets it as the page DataContext.
 */
using System.Windows.Controls;
using Helium.App.Features.DuplicateFinder;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Views;

public partial class DuplicateFinderPage : Page
{
    private readonly DuplicateFinderVm _viewModel;

    public DuplicateFinderPage()
    {
        InitializeComponent();

        _viewModel = new DuplicateFinderVm(ServiceLocator.Instance.DuplicateFinderBusiness);
        DataContext = _viewModel;
    }
}
