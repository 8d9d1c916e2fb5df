using System;
using System.Windows.Input;

namespace Helium.App.Infrastructure.Commands
{
    /// <summary>
    /// Runs a synchronous action with the command parameter; with no evaluator the command is
    /// always enabled.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Private Members

        /// <summary>
        /// The action to run
        /// </summary>
        private Action<object> methodToExecute;

        /// <summary>
        /// A function to determine if the command can execute
        /// </summary>
        private Func<bool> canExecuteEvaluator;

        #endregion

        #region Constructors

        /// <summary>
        /// Defines the RelayCommand class
        /// </summary>
        /// <param name="methodToExecute"></param>
        /// <param name="canExecuteEvaluator"></param>
        public RelayCommand(Action<object> methodToExecute, Func<bool> canExecuteEvaluator)
        {
            this.methodToExecute = methodToExecute;
            this.canExecuteEvaluator = canExecuteEvaluator;
        }

        /// <summary>
        /// Defines the RelayCommand class
        /// </summary>
        /// <param name="methodToExecute"></param>
        public RelayCommand(Action<object> methodToExecute)
            : this(methodToExecute, null)
        {
        }

        #endregion

        #region ICommand Members

        ///<summary>
        ///Defines the method that determines whether the command can execute in its current state.
        ///</summary>
        ///
        ///<returns>
        ///true if this command can be executed; otherwise, false.
        ///</returns>
        ///
        ///<param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.
        ///</param>
        public bool CanExecute(object parameter)
        {
            if (this.canExecuteEvaluator == null)
            {
                return true;
            }

            // An evaluator that throws is treated as enabled rather than letting the exception
            // reach the binding.
            try
            {
                return this.canExecuteEvaluator();
            }
            catch
            {
                return true;
            }
        }

        ///<summary>
        ///Occurs when changes occur that affect whether or not the command should execute.
        ///</summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries
            // CanExecute on its own input and focus changes and no manual raise exists.
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        ///<summary>
        ///Defines the method to be called when the command is invoked.
        ///</summary>
        ///<param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.
        ///</param>
        public void Execute(object parameter)
        {
            // Runs with no CanExecute check of its own; guarding is left to the caller or the
            // bound control.
            this.methodToExecute(parameter);
        }

        #endregion
    }
}
