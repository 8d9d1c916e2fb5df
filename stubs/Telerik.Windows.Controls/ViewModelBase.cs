// Stand-in for Telerik UI for WPF: ViewModelBase and DelegateCommand (Telerik.Windows.Controls), the MVVM base the
// view models derive from. Property-change notification works as the callers use it.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>Base of the view models: raises PropertyChanged by name or from a property expression.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Raises PropertyChanged for the property the expression names: <c>OnPropertyChanged(() => Name)</c>.</summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(PropertyName(propertyExpression));
        }

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        private static string PropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var body = propertyExpression.Body as MemberExpression;
            if (body == null && propertyExpression.Body is UnaryExpression unary)
                body = unary.Operand as MemberExpression;
            if (body == null)
                throw new ArgumentException("The expression does not name a property.", nameof(propertyExpression));
            return body.Member.Name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>An ICommand that runs an action; it can always execute.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
