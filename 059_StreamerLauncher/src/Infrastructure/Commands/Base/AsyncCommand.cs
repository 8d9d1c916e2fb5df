/*
 * Wraps an asynchronous delegate and an optional predicate as a command. CanExecute casts the
 * untyped parameter to T and asks the predicate, or returns true when none was given. Execute
 * casts the same way and awaits ExecuteAsync, which returns the delegate's task.
 * RaiseCanExecuteChanged fires CanExecuteChanged so that bound controls query CanExecute again.
 */
using System;
using System.Threading.Tasks;

namespace Streamer.Launcher.Infrastructure.Commands.Base;

public class AsyncCommand<T> : IAsyncCommand<T>
{
    private readonly Predicate<T>? _canExecute;
    private readonly Func<T, Task> _command;

    public AsyncCommand(Func<T, Task> command)
        : this(command, null)
    {
    }

    public AsyncCommand(Func<T, Task> command, Predicate<T>? canExecute)
    {
        if (command == null)
            throw new ArgumentNullException(nameof(command));

        _command = command;
        _canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        return _canExecute?.Invoke((T)parameter) ?? true;
    }

    public Task ExecuteAsync(T parameter)
    {
        return _command.Invoke(parameter);
    }

    public virtual event EventHandler? CanExecuteChanged;

    protected virtual void OnCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseCanExecuteChanged()
    {
        OnCanExecuteChanged();
    }

    /// <summary>
    /// This is async void, so nothing can await it. An exception from the task surfaces on the
    /// captured synchronization context instead of reaching the caller.
    /// </summary>
    public async void Execute(object parameter)
    {
        await ExecuteAsync((T)parameter);
    }
}
