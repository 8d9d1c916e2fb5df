using System.Threading.Tasks;

namespace Helium.App.Infrastructure.Commands
{
    /// <summary>
    /// Blocks re-entry while a run is in flight: CanExecute reports false until the awaited task
    /// finishes, so a second click during that time does nothing.
    /// </summary>
    public class AsyncCommand : IAsyncCommand, System.Windows.Input.ICommand
    {
        #region Private Members

        /// <summary>
        /// Whether the command is currently executing
        /// </summary>
        private bool _isExecuting;

        /// <summary>
        /// The delegate of the task to perform
        /// </summary>
        private readonly System.Func<Task> _execute;

        /// <summary>
        /// The delegate of the task to determine whether the task can execute
        /// </summary>
        private readonly System.Func<bool> _canExecute;

        #endregion

        /// <summary>
        /// Raised only by RaiseCanExecuteChanged, not by CommandManager, so bound controls refresh
        /// only when that method is called.
        /// </summary>
        public event System.EventHandler CanExecuteChanged;

        #region Constructors

        /// <summary>
        /// Constructor to initialize the async command
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public AsyncCommand(System.Func<Task> execute, System.Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion

        #region IAppCommand Implementation

        /// <summary>
        /// Determines whether the command can execute
        /// </summary>
        /// <returns></returns>
        public bool CanExecute()
        {
            // Checked before the caller's predicate so a busy command stays disabled whatever that
            // predicate returns.
            if (_isExecuting)
            {
                return false;
            }

            if (_canExecute == null)
            {
                return true;
            }

            return _canExecute();
        }

        /// <summary>
        /// Executes the command asynchronously
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteAsync()
        {
            // When CanExecute is false the work is skipped, but CanExecuteChanged is still raised
            // below.
            if (CanExecute())
            {
                try
                {
                    // Set inside the try so the finally always clears it, even when the delegate
                    // throws.
                    _isExecuting = true;
                    await _execute();
                }
                finally
                {
                    // Cleared before CanExecuteChanged is raised, so listeners that query
                    // CanExecute see the command as available again.
                    _isExecuting = false;
                }
            }

            // Raise the CanExecuteChanged event so the execute button properties update after execution
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Raises the CanExecute event
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, System.EventArgs.Empty);
        }

        bool System.Windows.Input.ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void System.Windows.Input.ICommand.Execute(object parameter)
        {
            // The task is not awaited here, so an exception from the delegate surfaces only on the
            // returned task, not to the WPF caller.
            ExecuteAsync();
        }

        #endregion
    }
}
