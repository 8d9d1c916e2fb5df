using System.Linq;
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Features.Options.ExternalApplications;

/// <summary>
/// The external applications the menus offer, listed over <see cref="OptionsExtAppsVm"/> and saved through the
/// external-applications service.
/// </summary>
public partial class OptionsExternalAppsPage : Page, IOptionsPage
{
    private readonly OptionsExtAppsVm _vm = new();

    public OptionsExternalAppsPage()
    {
        InitializeComponent();
        DataContext = _vm;
    }

    public string SearchContents { get; set; }

    public void Populate() => _vm.Populate();

    public void SaveSettings()
    {
        var service = ServiceLocator.Instance.ExternalApplicationsService;
        service.ExternalApplications = _vm.ExternalApplications.ToList();
        service.Save();
    }
}
