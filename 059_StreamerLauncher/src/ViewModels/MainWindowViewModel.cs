using System.Reflection;
using Helium.Api.Utils.Helpers;
using Streamer.Launcher.Interfaces;

namespace Streamer.Launcher.ViewModels;

/// <summary>
/// The main window's title: the product name and the launcher's version. The tabs carry their own
/// view models.
/// </summary>
public class MainWindowViewModel : IViewModel
{
    public string Title => $"{KeyMaster.Application.Name} Configurator {Assembly.GetExecutingAssembly().GetName().Version}";
}
