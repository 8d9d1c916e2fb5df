/*
 * Two ICommand classes that send Execute to a stored action and CanExecute to an optional
 * predicate, answering true when no predicate was given. Neither class raises CanExecuteChanged by
 * itself: the owning view model must call RaiseCanExecuteChanged after anything the predicate
 * reads has changed, or bound controls keep their old enabled state.
 */
using System;
using System.Windows.Input;

namespace Streamer.Launcher.Commands.Base
{
    /// <summary>
    /// Runs an action; CanExecute asks the optional predicate, and RaiseCanExecuteChanged tells the
    /// bound controls to ask again.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            // A null action throws at construction, so Execute never has to check for it.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// RelayCommand whose action and predicate take the command parameter (e.g. the window).
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The parameter is cast to T without a check: a parameter of another type throws
            // InvalidCastException, and null throws when T is a non-nullable value type.
            return _canExecute?.Invoke((T)parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
