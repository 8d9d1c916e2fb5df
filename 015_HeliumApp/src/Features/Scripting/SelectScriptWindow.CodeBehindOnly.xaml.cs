/*
 * Lets the user pick a script from a browsable list of script files and folders. Two radio buttons
 * switch between the Js and Cs script roots. The view model supplies the list. The code-behind
 * shows the selected script's description, author and scope, and opens folders on double-click. It
 * closes with a positive result on the button or on a double-clicked file. RunScript shows the
 * dialog modally and returns the chosen file name with the script name as description, or empty
 * strings when cancelled.
 */
using Helium.App.Helpers;
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models;
using Helium.App.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting;

public partial class SelectScriptWindow : ImBaseWindow
{
    private readonly SelectScriptWindowViewModel _viewModel = new SelectScriptWindowViewModel();

    /// <summary>
    /// True while the constructor sets the radio buttons, so their Checked events do not change the
    /// mode or repopulate the list during setup.
    /// </summary>
    private bool BlockUpdates { get; set; }

    public SelectScriptWindow()
    {
        InitializeComponent();

        // Set the owner of the window
        Owner = Application.Current.MainWindow;

        DataContext = _viewModel;

        BlockUpdates = true;
        JsRadioButton.IsChecked = HeliumGlobal.Instance.JsScriptsActive;
        CsRadioButton.IsChecked = !HeliumGlobal.Instance.JsScriptsActive;
        // Populate reads the mode back from the global setting before it loads the root folder.
        _viewModel.Populate();

        BlockUpdates = false;

        CsRadioButton.Visibility = Visibility.Visible;
        JsRadioButton.Visibility = Visibility.Visible;
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    public string SelectedDescription
    {
        get
        {
            // Empty when nothing is selected, the item is not a ScriptContainer, or it has no
            // metadata.
            if ((ScriptsListBox.SelectedItem as ScriptContainer)?.NeonScriptMetadata is { } scriptMetadata)
            {
                return scriptMetadata.ScriptName;
            }
            return string.Empty;
        }
    }
    public string SelectedScript
    {
        get
        {
            if ((ScriptsListBox.SelectedItem as ScriptContainer)?.NeonScriptMetadata is { } scriptMetadata)
            {
                return scriptMetadata.Filename;
            }
            return string.Empty;
        }
    }

    public static string RunScript(out string description)
    {
        SelectScriptWindow w = new SelectScriptWindow();

        w.ShowDialog();

        // DialogResult stays null when the window is closed any other way, and null counts as
        // cancel.
        if (w.DialogResult ?? false)
        {
            description = w.SelectedDescription;
            return w.SelectedScript;
        }

        description = string.Empty;
        return string.Empty;
    }

    private void ScriptsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (ScriptsListBox.SelectedItem == null)
        {
            DescTb.Text = string.Empty;
            AuthorTb.Text = string.Empty;
            ScopeTb.Text = string.Empty;

            return;
        }

        // A direct cast, so a selected item that is not a ScriptContainer throws here.
        var sc = (ScriptContainer)ScriptsListBox.SelectedItem;

        // A folder entry clears the details, just as an empty selection does.
        if (sc.IsDirectory)
        {
            DescTb.Text = string.Empty;
            AuthorTb.Text = string.Empty;
            ScopeTb.Text = string.Empty;

            return;
        }

        DescTb.Text = sc.NeonScriptMetadata.Description;
        AuthorTb.Text = sc.NeonScriptMetadata.Author;
        ScopeTb.Text = sc.NeonScriptMetadata.Scope;
    }

    private void ScriptsListBox_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var sc = (ScriptContainer)ScriptsListBox.SelectedItem;
        if (sc == null) return;

        if (sc.IsDirectory)
        {
            // Replaces the list with the folder's contents and leaves the window open.
            _viewModel.ReadScriptFolder(sc.FullPath);
        }
        else
        {
            // A double-clicked file accepts the dialog the same way the button does.
            DialogResult = true;
            Close();
        }
    }

    private void SelectScriptWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
    }

    private void SelectScriptWindow_OnClosed(object sender, WindowClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void CsRadioButton_Checked(object sender, RoutedEventArgs e)
    {
        if (BlockUpdates) return;
        if (JsRadioButton == null) return;

        // The mode comes from the Js button's state, not from the sender. The null check covers
        // the event firing before that field is assigned.
        _viewModel.JsMode = JsRadioButton.IsChecked ?? false;
        // Stores the choice globally, which Populate reads back when it reloads the matching root
        // folder.
        HeliumGlobal.Instance.JsScriptsActive = _viewModel.JsMode;
        _viewModel.Populate();
    }
}
