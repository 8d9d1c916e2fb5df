/*
 * Code-behind for a WPF options page that shows the SQLite, MySQL and PostgreSQL connection
 * settings held on the HeliumGlobal singleton. Populate copies each stored value into its check
 * box, numeric up-down or text box. SaveSettings writes every control back to the same property,
 * so it saves whatever the controls hold at that moment. The browse handler changes only the MySQL
 * tools text box, and nothing reaches the settings until SaveSettings runs.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Database;

public partial class DatabaseOptionsPage : Page, IOptionsPage
{
    public DatabaseOptionsPage()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        DisablePoolingSQLiteCb.IsChecked = HeliumGlobal.Instance.SqLiteDisablePooling;
        SQLiteMaxPoolsUpDown.Value = HeliumGlobal.Instance.SqLitePoolSize;
        SQLiteTimeoutUpDown.Value = HeliumGlobal.Instance.SqLiteConnectionTimeout;

        DisablePoolingMySQLCb.IsChecked = HeliumGlobal.Instance.MySqlDisablePooling;
        MySqlMaxPoolsUpDown.Value = HeliumGlobal.Instance.MySqlPoolSize;
        ValidateConnectionsMySQLCb.IsChecked = HeliumGlobal.Instance.ValidateConnections;
        UseCompressionMySQLCb.IsChecked = HeliumGlobal.Instance.MySqlUseCompression;
        MySqlTimeoutUpDown.Value = HeliumGlobal.Instance.MySqlConnectionTimeout;
        // When no tools path is stored, the box shows the path from GetMySqlPath instead, and
        // because SaveSettings stores the box text, that looked-up path becomes the stored value
        // on the next save.
        MySqlToolsPathTb.Text = string.IsNullOrEmpty(HeliumGlobal.Instance.MySqlToolsPath)
            ? GeneralAppHelpers.GetMySqlPath()
            : HeliumGlobal.Instance.MySqlToolsPath;
               
        DisablePoolingPostgreCb.IsChecked = HeliumGlobal.Instance.PostgreDisablePooling;
        PostgreMaxPoolsUpDown.Value = HeliumGlobal.Instance.PostgrePoolSize;
        PostgreTimeoutUpDown.Value = HeliumGlobal.Instance.PostgreConnectionTimeout;
    }

    public void SaveSettings()
    {
        // GetValueOrDefault turns a null IsChecked into false, so a check box left indeterminate
        // saves as pooling not disabled; the other check boxes follow the same rule.
        HeliumGlobal.Instance.SqLiteDisablePooling = DisablePoolingSQLiteCb.IsChecked.GetValueOrDefault();
        // The up-downs are integer-only with a minimum of 0, so the cast keeps the shown number;
        // an emptied box keeps the stored value.
        HeliumGlobal.Instance.SqLitePoolSize = (int)(SQLiteMaxPoolsUpDown.Value ?? HeliumGlobal.Instance.SqLitePoolSize);
        HeliumGlobal.Instance.SqLiteConnectionTimeout = (int)(SQLiteTimeoutUpDown.Value ?? HeliumGlobal.Instance.SqLiteConnectionTimeout);

        HeliumGlobal.Instance.MySqlDisablePooling = DisablePoolingMySQLCb.IsChecked.GetValueOrDefault();
        HeliumGlobal.Instance.MySqlPoolSize = (int)(MySqlMaxPoolsUpDown.Value ?? HeliumGlobal.Instance.MySqlPoolSize);
        HeliumGlobal.Instance.MySqlUseCompression = UseCompressionMySQLCb.IsChecked.GetValueOrDefault();
        HeliumGlobal.Instance.ValidateConnections = ValidateConnectionsMySQLCb.IsChecked.GetValueOrDefault();
        HeliumGlobal.Instance.MySqlConnectionTimeout = (int)(MySqlTimeoutUpDown.Value ?? HeliumGlobal.Instance.MySqlConnectionTimeout);
        // The text is stored as typed with no check, so an emptied box saves an empty string,
        // which Populate then replaces with the looked-up path again.
        HeliumGlobal.Instance.MySqlToolsPath = MySqlToolsPathTb.Text;
        
        HeliumGlobal.Instance.PostgreDisablePooling = DisablePoolingPostgreCb.IsChecked.GetValueOrDefault();
        HeliumGlobal.Instance.PostgrePoolSize = (int)(PostgreMaxPoolsUpDown.Value ?? HeliumGlobal.Instance.PostgrePoolSize);
        HeliumGlobal.Instance.PostgreConnectionTimeout = (int)(PostgreTimeoutUpDown.Value ?? HeliumGlobal.Instance.PostgreConnectionTimeout);
    }
    
    private void MySqlToolsBrowseButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Passes the current box text as the starting folder, along with a callback that writes
        // the chosen folder back into the box.
        GeneralToolHelpers.SelectFolder(MySqlToolsPathTb.Text, folder => MySqlToolsPathTb.Text = folder, "");
    }
}
