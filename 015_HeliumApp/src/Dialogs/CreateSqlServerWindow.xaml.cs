/*
 * Shows a WPF dialog for SQL Server connection details, bound to a view model that starts with
 * Windows authentication on. When the view model raises its close event, the dialog takes the view
 * model's OK result as its dialog result and closes.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces;
using Helium.App.UserControls;
using Helium.App.ViewModels;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateSqlServerWindow.xaml
    /// </summary>
    public partial class CreateSqlServerWindow : ImBaseWindow
    {
        private readonly CreateSqlServerVm vm = new CreateSqlServerVm();

        public CreateSqlServerWindow()
        {
            InitializeComponent();
            Owner = (ContentControl)Application.Current.MainWindow;
            vm.WindowsAuth = true;
            // The dialog result is set before Close, so a ShowDialog caller sees the view model's
            // OK flag.
            vm.CloseEvent += (sender, args) =>
            {
                DialogResult = vm.OkResult;
                Close();
            };
            DataContext = vm;
        }

        /// <summary>
        /// Read after the dialog closes to get the connection entered.
        /// </summary>
        public Helium.Dal.Core.Abstractions.Interfaces.IConnectionData GetConnectionData => vm.GetConnectionData;

        private void WAToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // Both the checked and unchecked handlers read the radio button's current state, so
            // the flag always follows it.
            vm.WindowsAuth = WaRadioButton.IsChecked == true;
        }

        private void WaRadioButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            vm.WindowsAuth = WaRadioButton.IsChecked == true;
        }
    }
}
