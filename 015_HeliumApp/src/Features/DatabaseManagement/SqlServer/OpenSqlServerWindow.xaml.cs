/*
 * Code-behind that creates the view model for the open-database dialog, makes it the DataContext
 * and forwards the state of the authentication radio button into it. It also turns the model's
 * CloseEvent into a dialog result, after which the owner reads GetConnectionData.
 */
using Helium.App.UserControls;

namespace Helium.App.Features.DatabaseManagement.SqlServer
{
    public partial class OpenSqlServerWindow : ImBaseWindow
    {
        #region event handlers

        private void WAToggleButton_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null IsChecked counts as unchecked, so WindowsAuth becomes false.
            _vm.WindowsAuth = WaRadioButton.IsChecked != null && (bool) WaRadioButton.IsChecked;
        }

        private void WaRadioButton_OnUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            _vm.WindowsAuth = WaRadioButton.IsChecked != null && (bool) WaRadioButton.IsChecked;
        }

        #endregion

        #region members & properties

        /// <summary>
        /// One view model lives as long as the window. The same instance is the DataContext and the
        /// source of GetConnectionData.
        /// </summary>
        private readonly OpenSqlServerVm _vm = new OpenSqlServerVm();

        public Helium.Dal.Core.Abstractions.Interfaces.IConnectionData GetConnectionData
        {
            get
            {
                return _vm.GetConnectionData;
            }
        }

        #endregion

        #region init & ctors

        public OpenSqlServerWindow()
        {
            InitializeComponent();

            Owner = System.Windows.Application.Current.MainWindow;
            // Starts in Windows authentication, which also sets SqlAuth to false.
            _vm.WindowsAuth = true;
            _vm.CloseEvent += (_, _) =>
            {
                // In WPF, DialogResult can be set only on a window opened with ShowDialog.
                DialogResult = _vm.OkResult;
                Close();
            };

            DataContext = _vm;
        }

        #endregion
    }
}
