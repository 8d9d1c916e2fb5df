/*
 * Holds the in-memory script log that the log window shows. AddToLog appends timestamped entries
 * through the UI dispatcher, ClearCommand empties the collection, and CopyCommand puts the
 * messages of the items passed as its parameter on the clipboard, one per line.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting;

public class ScriptLogViewModel : ViewModelBase, IScriptLogViewModel
{
    private ObservableCollection<ScriptLogItem> _log;

    public ICommand ClearCommand { get; }
    public ICommand CopyCommand { get; }

    /// <summary>
    /// Replacing the collection raises PropertyChanged, so bound lists switch to the new instance.
    /// </summary>
    public ObservableCollection<ScriptLogItem> Log
    {
        get => _log;
        set
        {
            _log = value;
            OnPropertyChanged ();
        }
    }

    public ScriptLogViewModel ()
    {
        Log = new ObservableCollection<ScriptLogItem>();
        ClearCommand = new RelayCommand(ExecuteClear);
        CopyCommand = new RelayCommand(ExecuteCopy, CanExecuteCopy);
    }

    private bool CanExecuteCopy()
    {
        return true;
    }

    private void ExecuteCopy(object? parameter)
    {
        // The parameter is expected to be the view's selected items. Anything that is not an IList
        // makes the copy do nothing, and entries that are not ScriptLogItem are skipped.
        if (parameter is IList selectedItems)
        {
            var sb = new StringBuilder();
            foreach (var item in selectedItems)
            {
                if (item is ScriptLogItem logItem)
                {
                    sb.AppendLine(logItem.Message);
                }
            }
            try
            {
                System.Windows.Clipboard.SetText(sb.ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Failed to copy log items: {ex.Message}", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }

    public void AddToLog(string message, bool error = false)
    {
        // Invoke runs synchronously on the UI thread, so code on other threads can log. The
        // message is prefixed with the current local time in brackets and a colon.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            Log.Add(new ScriptLogItem($"[{DateTime.Now}]:{message}", error));
        });
    }

    public void ClearLog()
    {
        Log.Clear();
    }

    private void ExecuteClear(object _)
    {
        ClearLog();
    }
}
