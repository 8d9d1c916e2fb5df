/*
 * Extends ICommand with awaitable execution, a parameterless CanExecute and a manual change
 * notification.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Helium.App.Infrastructure.Commands;

public interface IAsyncCommand : ICommand
{
    Task ExecuteAsync();
    bool CanExecute();
    void RaiseCanExecuteChanged();
}
