/*
 * Exposes the active Telerik view model and looks up one of its RelayCommands by a string key.
 */
using Helium.App.Infrastructure.Commands;

namespace Helium.App.Infrastructure.Interfaces;

public interface IActiveVm
{
    Telerik.Windows.Controls.ViewModelBase ViewModel { get; }
    public RelayCommand CommandByKey(string key);
}
