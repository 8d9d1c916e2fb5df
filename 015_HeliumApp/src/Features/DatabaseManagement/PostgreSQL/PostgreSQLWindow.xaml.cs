/*
 * Dialog for creating or opening a PostgreSQL database; it owns a PostgreSqlViewModel and passes
 * on its results. Setting Mode switches the header and the visible panel and hands the mode to the
 * view model. When the view model raises CloseEvent, the window sets DialogResult from OkResult
 * and closes. GetConnectionData exposes the connection built from the view model's fields.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.Dal.Core.Abstractions.Interfaces;
using PasswordBox = System.Windows.Controls.PasswordBox;

namespace Helium.App.Features.DatabaseManagement.PostgreSQL;

/// <summary>
/// Interaction logic for PostgreSQLWindow.xaml
/// </summary>
public partial class PostgreSQLWindow : ImBaseWindow
{
    private readonly PostgreSqlViewModel _vm = new();

    public PostgreSQLWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        // The view model raises CloseEvent only after setting OkResult to true, so DialogResult is
        // true whenever this handler runs.
        _vm.CloseEvent += (_, _) =>
        {
            DialogResult = _vm.OkResult;
            Close();
        };
        DataContext = _vm;
    }

    private PostgreSqlModes _mode;
    public PostgreSqlModes Mode
    {
        get => _mode;
        set
        {
            _mode = value;
            // A mode other than Create or Open leaves the header and panels as the XAML defines
            // them, but it is still passed to the view model.
            switch (_mode)
            {
                case PostgreSqlModes.Create:
                    Header = TranslationHelper.GetString("CreatePostgreSQLDatabase");
                    NewPanel.Visibility = Visibility.Visible;
                    OpenPanel.Visibility = Visibility.Collapsed;
                    break;
                case PostgreSqlModes.Open:
                    Header = TranslationHelper.GetString("OpenPostgreSQLDatabase");
                    NewPanel.Visibility = Visibility.Collapsed;
                    OpenPanel.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }

            _vm.Mode = _mode;
            // The view model calls this after it fetches database names, so the list control is
            // rebound to the new list.
            _vm.UpdateListAction += () => DatabasesList.ItemsSource = _vm.PostgreSqlDatabaseList;
        }
    }

    /// <summary>
    /// Each access builds a new connection object from the view model's current values.
    /// </summary>
    public IConnectionData GetConnectionData => _vm.GetConnectionData;
}
