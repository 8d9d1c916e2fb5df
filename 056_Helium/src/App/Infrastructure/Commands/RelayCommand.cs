/*
 * Adapts delegates to WPF's ICommand. Execute forwards the command parameter to the stored action,
 * and CanExecute asks the optional parameterless evaluator. CanExecuteChanged is tied to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute whenever its command manager
 * suggests a requery.
 */
using System;
using System.Windows.Input;

namespace Helium.App.Infrastructure.Commands
{
    public class RelayCommand : ICommand
    {
        #region Construction

        /// <summary>
        /// The evaluator takes no argument, so the command parameter cannot influence whether the
        /// command is enabled.
        /// </summary>
        public RelayCommand(Action<object> methodToExecute, Func<bool> canExecuteEvaluator)
        {
            this.methodToExecute = methodToExecute;
            this.canExecuteEvaluator = canExecuteEvaluator;
        }

        public RelayCommand(Action<object> methodToExecute)
            : this(methodToExecute, null)
        {
        }

        #endregion

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// No evaluator means always enabled; an evaluator that throws also yields true, leaving
        /// the command enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (this.canExecuteEvaluator == null)
            {
                return true;
            }
            try
            {
                return this.canExecuteEvaluator.Invoke();
            }
            catch
            {
                return true;
            }
        }

        public void Execute(object parameter)
        {
            // The action must be non-null; invoking a null delegate throws here.
            this.methodToExecute.Invoke(parameter);
        }

        #region Data

        private Action<object> methodToExecute;
        private Func<bool> canExecuteEvaluator;

        #endregion
    }
}
