using System.Threading.Tasks;
using System.Windows.Input;

namespace Streamer.Launcher.Infrastructure.Commands.Base;

/// <summary>
/// A command whose work is a task; Execute starts it, ExecuteAsync lets the caller await it.
/// </summary>
public interface IAsyncCommand<T> : ICommand
{
    Task ExecuteAsync(T parameter);

    void RaiseCanExecuteChanged();
}
