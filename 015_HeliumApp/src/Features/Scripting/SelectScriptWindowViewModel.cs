using System.Collections.ObjectModel;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting;

/// <summary>
/// ViewModel for the SelectScriptWindow that manages script discovery and selection.
/// Handles navigation of script folders and file selection.
/// </summary>
public class SelectScriptWindowViewModel : ViewModelBase
{
    #region Private Fields

    /// <summary>
    /// Indicates if we should be showing jscripts vs cs scripts
    /// </summary>
    private bool _jsMode;

    /// <summary>
    /// Collection of available scripts and directories in the current view
    /// </summary>
    private ObservableCollection<ScriptContainer> _availableScripts;

    #endregion

    #region Properties

    public bool JsMode
    {
        get => _jsMode;
        set
        {
            _jsMode = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Collection of scripts and directories available in the current directory view
    /// </summary>
    public ObservableCollection<ScriptContainer> AvailableScripts
    {
        get => _availableScripts;
        set
        {
            _availableScripts = value;
            OnPropertyChanged();
        }
    }
    #endregion

    #region Populate

    public void Populate()
    {
        // The mode is re-read from the global setting, so the list always matches the persisted
        // choice.
        JsMode = HeliumGlobal.Instance.JsScriptsActive;
        RereadRootFolder();
    }
    /// <summary>
    /// Builds a new collection and swaps it in, raising one property change instead of one per
    /// item.
    /// </summary>
    public void ReadScriptFolder(string path)
    {
        ObservableCollection<ScriptContainer> ret = new ObservableCollection<ScriptContainer>();

        foreach (var s in ScriptLoadingHelper.GetScriptsInFolder(path))
        {
            ret.Add(s);
        }
        AvailableScripts = ret;
    }

    /// <summary>
    /// Root folder depends on mode: AppJsScriptsFolder for JavaScript, AppScriptsFolder for C#.
    /// </summary>
    private void RereadRootFolder()
    {
        if (JsMode)
        {
            ObservableCollection<ScriptContainer> ret = new ObservableCollection<ScriptContainer>();

            foreach (var s in ScriptLoadingHelper.GetScriptsInFolder(TalrofenHelpers.AppJsScriptsFolder))
            {
                ret.Add(s);
            }
            AvailableScripts = ret;
        }
        else
        {
            ObservableCollection<ScriptContainer> ret = new ObservableCollection<ScriptContainer>();

            foreach (var s in ScriptLoadingHelper.GetScriptsInFolder(TalrofenHelpers.AppScriptsFolder))
            {
                ret.Add(s);
            }
            AvailableScripts = ret;
        }
    }

    /// <summary>
    /// A new loader is created on every access and chosen by the current JsMode, so JsMode must be
    /// set before any folder is read.
    /// </summary>
    private IScriptLoadingHelper ScriptLoadingHelper => JsMode ? new JsScriptLoadingHelper() : new ScriptLoadingHelper();
    #endregion
}
