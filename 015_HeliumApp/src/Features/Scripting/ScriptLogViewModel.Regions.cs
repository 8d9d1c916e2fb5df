/*
 * Keeps an observable list of timestamped script log entries for the log window to bind to. It has
 * a command that clears the list and one that copies the chosen entries' messages to the
 * clipboard. AddToLog sends each addition through the application dispatcher, so any thread can
 * log. ClearLog and the clear command act on the calling thread.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Helium.App.Infrastructure.Commands;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting;

public class ScriptLogViewModel : ViewModelBase, IScriptLogViewModel
{
    private ObservableCollection<ScriptLogItem> _log;

    public ICommand ClearCommand { get; }
    public ICommand CopyCommand { get; }

    public ObservableCollection<ScriptLogItem> Log
    {
        get => _log;
        set
        {
            _log = value;
            OnPropertyChanged(nameof(Log));
        }
    }

    public ScriptLogViewModel()
    {
        Log = [];
        ClearCommand = new RelayCommand(ExecuteClear);
        // CanExecuteCopy always returns true, so the copy button is always enabled and relies on
        // ExecuteCopy ignoring bad parameters.
        CopyCommand = new RelayCommand(ExecuteCopy, CanExecuteCopy);
    }

    private bool CanExecuteCopy()
    {
        return true;
    }

    private void ExecuteCopy(object parameter)
    {
        // The parameter must be a list, such as the list box's selected items. Anything else makes
        // the copy do nothing, and items that are not ScriptLogItem are skipped.
        if (parameter is not IList items) return;

        StringBuilder sb = new StringBuilder();

        foreach (object item in items)
        {
            if (item is not ScriptLogItem log) continue;

            sb.AppendLine(log.Message);
        }

        try
        {
            // Clipboard.SetText can throw, so a failure is shown in a message box instead of
            // reaching the command.
            Clipboard.SetText(sb.ToString());
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Failed to copy log items: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    #region Public Methods

    public void AddToLog(string message, bool error = false)
    {
        // This method needs to be executed on the main thread for wpf ObservableCollection
        Application.Current.Dispatcher.Invoke(() =>
        {
            // The local time is written in the current culture's default format, giving
            // "[time]:message" with no space after the colon.
            Log.Add(new ScriptLogItem($"[{DateTime.Now}]:{message}", error));
        });
    }

    public void ClearLog()
    {
        Log.Clear();
    }

    #endregion
    #region Commands
    private void ExecuteClear(object param)
    {
        ClearLog();
    }
    #endregion
}
