/*
 * Code-behind for a dialog that gathers SQL Server connection settings through its view model,
 * which is also the data context. The main window owns it, Windows authentication is preselected,
 * and the radio button's check events keep that flag in sync.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Abstractions.Interfaces;
using Helium.App.Features.DatabaseManagement.SqlServer;

namespace Helium.App.Dialogs
{
    public partial class OpenSqlServerWindow : ImBaseWindow
    {
        private readonly OpenSqlServerVm vm = new OpenSqlServerVm();

        public OpenSqlServerWindow()
        {
            InitializeComponent();

            Owner = (ContentControl)Application.Current.MainWindow;
            vm.WindowsAuth = true;

            vm.CloseEvent += (sender, args) =>
            {
                // The view model's OkResult becomes DialogResult, which ShowDialog hands back to
                // the code that opened the dialog.
                DialogResult = vm.OkResult;
                Close();
            };
            DataContext = vm;
        }

        public Helium.Dal.Core.Abstractions.Interfaces.IConnectionData GetConnectionData => vm.GetConnectionData;

        private void WAToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            vm.WindowsAuth = WaRadioButton.IsChecked == true;
        }

        private void WaRadioButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            vm.WindowsAuth = WaRadioButton.IsChecked == true;
        }
    }
}
