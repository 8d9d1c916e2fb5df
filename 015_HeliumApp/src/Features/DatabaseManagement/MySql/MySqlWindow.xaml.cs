/*
 * Hosts the MySQL dialog around a MySqlVm instance. Setting Mode switches between the create and
 * open panels and passes the mode on, and the view model's CloseEvent sets DialogResult from
 * OkResult and closes the window. Callers read GetConnectionData after a true result.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Features.DatabaseManagement.MySql
{
    /// <summary>
    /// Interaction logic for MySqlWindow.xaml
    /// </summary>
    public partial class MySqlWindow : ImBaseWindow
    {
        public MySqlWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // The _vm field initializer has already run, so the handler can be attached here; the
            // event only fires when OkResult is true.
            _vm.CloseEvent += (_, _) =>
            {
                DialogResult = _vm.OkResult;
                Close();
            };

            DataContext = _vm;
        }

        public MySqlModes Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                // Any other value leaves the header and panels as they were, but is still passed
                // to the view model.
                switch (_mode)
                {
                    case MySqlModes.Create:
                        Header = TranslationHelper.GetString("CreateMySqlDatabase");
                        NewPanel.Visibility = Visibility.Visible;
                        OpenPanel.Visibility = Visibility.Collapsed;
                        break;
                    case MySqlModes.Open:
                        Header = TranslationHelper.GetString("OpenMySqlDatabase");
                        NewPanel.Visibility = Visibility.Collapsed;
                        OpenPanel.Visibility = Visibility.Visible;
                        break;
                }

                _vm.Mode = _mode;
                // Subscribed with +=, so each Mode assignment adds another handler, and each one
                // copies the current list into DatabasesList.
                _vm.UpdateListAction += () =>
                {
                    DatabasesList.ItemsSource = _vm.MySqlDatabaseList;
                };
            }
        }

        /// <summary>
        /// Forwards to the view model, which builds a new connection data object from its current
        /// fields on each read.
        /// </summary>
        public IConnectionData GetConnectionData => _vm.GetConnectionData;

        private readonly MySqlVm _vm = new();
        private MySqlModes _mode;
    }
}
