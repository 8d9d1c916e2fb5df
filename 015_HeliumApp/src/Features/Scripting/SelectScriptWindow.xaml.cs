/*
 * Lets the user browse the scripts folder and pick one script, returning its file name and display
 * name through RunScript. Radio buttons switch between the JavaScript and C# script folders. The
 * choice is stored in the global JsScriptsActive setting, which the view model reads back when it
 * repopulates. The view model lists the root folder for the current mode; double-clicking a folder
 * entry lists that folder instead, while double-clicking a script or pressing the button accepts
 * the dialog.
 */
using System.Collections.ObjectModel;
using System.IO;
using NeonScripting.Models;
using Telerik.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Features.Scripting
{
    public partial class SelectScriptWindow
    {
        /// <summary>
        /// True while the constructor sets the radio buttons, so the Checked handler does not
        /// repopulate before Populate runs.
        /// </summary>
        private bool BlockUpdates { get; set; }
        private readonly SelectScriptWindowViewModel  _viewModel = new ();

        public SelectScriptWindow()
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
            DataContext = _viewModel;
            BlockUpdates = true;
            JsRadioButton.IsChecked = Models.HeliumGlobal.Instance.JsScriptsActive;
            CsRadioButton.IsChecked = !Models.HeliumGlobal.Instance.JsScriptsActive;
            _viewModel.Populate();
            BlockUpdates = false;
            CsRadioButton.Visibility = System.Windows.Visibility.Visible;
            JsRadioButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void ButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Accepts even when nothing is selected. SelectedScript then returns an empty string,
            // the same as a cancel.
            DialogResult = true;
            Close();
        }


        public string SelectedDescription
        {
            get
            {
                // Empty when nothing is selected or the item has no metadata. A selected item that
                // is not a ScriptContainer makes the cast throw.
                var m = ((Types.ScriptContainer) ScriptsListBox.SelectedItem)?.NeonScriptMetadata;
                if (m != null)
                {
                    return m.ScriptName;
                }

                return string.Empty;
            }
        }

        public string SelectedScript
        {
            get
            {
                var m = ((Types.ScriptContainer)ScriptsListBox.SelectedItem)?.NeonScriptMetadata;
                if (m != null)
                {
                    return m.Filename;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Lets the user pick a script and returns its file name, or an empty string when cancelled.
        /// </summary>
        /// <param name="description">The name of the selected script.</param>
        /// <returns>The file name of the selected script.</returns>
        public static string RunScript (out string description)
        {
            var window = new SelectScriptWindow ();
            window.ShowDialog ();
            // DialogResult is null or false when the window closes without accepting, which yields
            // empty strings for both outputs.
            if (window.DialogResult.GetValueOrDefault ())
            {
                description = window.SelectedDescription;
                return window.SelectedScript;
            }

            description = string.Empty;
            return string.Empty;
        }

        private void ScriptsListBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ScriptsListBox.SelectedItem == null)
            {
                DescTb.Text = String.Empty;
                AuthorTb.Text = String.Empty;
                ScopeTb.Text = String.Empty;
                return;
            }

            var sc = (Types.ScriptContainer)ScriptsListBox.SelectedItem;
            // Folder entries have no script metadata to show, so the detail fields are cleared, as
            // for an empty selection.
            if (sc.IsDirectory)
            {
                DescTb.Text = String.Empty;
                AuthorTb.Text = String.Empty;
                ScopeTb.Text = String.Empty;
                return;
            }

            DescTb.Text = sc.NeonScriptMetadata.Description;
            AuthorTb.Text = sc.NeonScriptMetadata.Author;
            ScopeTb.Text = sc.NeonScriptMetadata.Scope;


        }

        private void ScriptsListBox_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var sc = (Types.ScriptContainer) ScriptsListBox.SelectedItem;
            if (sc == null)
            {
                return;
            }

            // Double-clicking a folder replaces the list with that folder's contents and keeps the
            // dialog open.
            if (sc.IsDirectory)
            {
                _viewModel.ReadScriptFolder (sc.FullPath);
            }
            else
            {
                DialogResult = true;
                Close();
            }
        }

        private void SelectScriptWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState (this, GetType ().Name);
        }

        private void SelectScriptWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            // Saved on Closed under the short type name, the same key the Loaded handler restores
            // from.
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

        private void CsRadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (BlockUpdates)
            {
                return;
            }

            // Returns when JsRadioButton has not been assigned yet.
            if (JsRadioButton == null!)
            {
                return;
            }
            // Both radio buttons use this handler. The mode is taken from the JS button and stored
            // globally, and Populate then reads it back and lists the matching root folder.
            _viewModel.JsMode = JsRadioButton.IsChecked.GetValueOrDefault();
            Models.HeliumGlobal.Instance.JsScriptsActive = _viewModel.JsMode;
            _viewModel.Populate();
        }
    }

/// <summary>
/// Holds the script list the window binds to and the mode that decides which folder and loader are
/// used.
/// </summary>
public class SelectScriptWindowViewModel : ViewModelBase
{
    private bool _jsMode;
    public bool JsMode
    {
        get => _jsMode;
        set
        {
            _jsMode = value;
            OnPropertyChanged();
        }
    }


    private ObservableCollection<Types.ScriptContainer> _availableScripts;

    public ObservableCollection<Types.ScriptContainer> AvailableScripts
    {
        get => _availableScripts;
        set
        {
            _availableScripts = value;
            OnPropertyChanged ();
        }
    }

    public void Populate()
    {
        JsMode = Models.HeliumGlobal.Instance.JsScriptsActive;
        RereadRootFolder();
    }

    public void ReadScriptFolder (string path)
    {
        // A path that no longer exists falls back to the root folder for the current mode.
        if (!Directory.Exists(path))
        {
            RereadRootFolder();
            return;
        }

        var res = new ObservableCollection<Types.ScriptContainer> ();
        foreach (var sc in  ScriptLoadingHelper.GetScriptsInFolder(path))
        {
            res.Add(sc);
        }

        AvailableScripts = res;
    }


    private void RereadRootFolder()
    {
        var path = JsMode ? Models.Helpers.TalrofenHelpers.AppJsScriptsFolder : Models.Helpers.TalrofenHelpers.AppScriptsFolder;
        // Creates the folder when it is missing, and has no effect when it exists, so the listing
        // does not run on an absent folder.
        Directory.CreateDirectory(path);

        var res = new ObservableCollection<Types.ScriptContainer>();
        foreach (var sc in ScriptLoadingHelper.GetScriptsInFolder(path))
        {
            res.Add(sc);
        }

        AvailableScripts = res;
    }

    /// <summary>
    /// A new loader is built on every access, chosen by JsMode at that moment, so each listing
    /// follows the current mode.
    /// </summary>
    private IScriptLoadingHelper ScriptLoadingHelper => JsMode ? new JsScriptLoadingHelper() : new ScriptLoadingHelper();
    
}
}
