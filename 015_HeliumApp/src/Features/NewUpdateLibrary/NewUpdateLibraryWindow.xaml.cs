/*
 * Lets the user choose library folders in a lazily loaded tree, or takes paths handed in up front,
 * and then runs a library update through the update-library business object with progress display
 * and cancellation. The window serves the worker as both its progress sink and its cancellation
 * source. InternalStartUpdateOperation creates a fresh token source, registers the window with the
 * worker, awaits PerformUpdateLibrary and closes with its result as DialogResult. Worker reports
 * reach UpdateUiMultipleSteps and are marshalled to the dispatcher, which drives the progress
 * rings, the step text and the taskbar. On a successful close, any new files are passed on to be
 * added to the database.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Business.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Types;
using Helium.Abstractions.Types;
using ICancellation = Helium.Abstractions.Interfaces.ICancellation;
using StringCasing = Helium.App.Helpers.StringCasing;
using UserControl = System.Windows.Controls.UserControl;

namespace Helium.App.Features.NewUpdateLibrary;

public partial class NewUpdateLibraryWindow : ImBaseWindow, ICancellation, IProgressUpdater
{
    /// <summary>
    /// Replaced on every run by InternalStartUpdateOperation; it stays null until then, so Cancel
    /// before a run does nothing.
    /// </summary>
    private CancellationTokenSource? _cancelTokenSource;
    private readonly IUpdateLibraryBusiness _worker;
    private readonly NewUpdateLibraryViewModel _vm = new(ServiceLocator.Instance.CollectionVolumeCache);
    public TaskbarItemInfo? TaskbarItemInfo { get; set; }
    /// <summary>
    /// Holds the file list returned by the worker and is read by the closing handler.
    /// </summary>
    public List<string> NewFiles = new();
    /// <summary>
    /// Appended to by InitDirectMode, or replaced by the tree selection when the start button is
    /// clicked.
    /// </summary>
    private List<string> _pathsToAdd = new();
    /// <summary>
    /// Read in the Loaded handler, so InitDirectMode must be called before the window loads.
    /// </summary>
    private bool _directMode;

    public NewUpdateLibraryWindow()
    {
        InitializeComponent();
        Owner = (ContentControl)Application.Current.MainWindow;

        _worker = ServiceLocator.Instance.UpdateLibraryBusiness;
        DataContext = _vm;

        _vm.RefreshTreeAction += () => { TreeView.ItemsSource = _vm.Roots; };

        MainGrid.Visibility = Visibility.Visible;
        ProgressGrid.Visibility = Visibility.Hidden;

        _vm.TogglePanelAction += () => { MainGrid.Visibility = _vm.IsBusy ? Visibility.Hidden : Visibility.Visible; };

        // Loads the persisted options into the checkboxes; the Checked and Unchecked handlers
        // below write each change back to the same settings.
        RemoveUnavailable.IsChecked = HeliumGlobal.Instance.UpdateLibraryRemoveUnavailable;
        RemoveUnavailableRoots.IsChecked = HeliumGlobal.Instance.UpdateLibraryRemoveUnavailableRoots;
        ForceSync.IsChecked = HeliumGlobal.Instance.UpdateLibraryForceSync;
    }

    /// <summary>
    /// Direct mode skips restoring the saved selection and starts the update as soon as the window
    /// loads; repeated calls add to the paths already collected.
    /// </summary>
    public void InitDirectMode(List<string> paths)
    {
        _directMode = true;
        _pathsToAdd.AddRange(paths);
    }

    private void TreeView_ItemPrepared(object sender, RadTreeViewItemPreparedEventArgs e)
    {
        // Marking every prepared item as load-on-demand shows an expander and defers loading its
        // children until the first expansion.
        e.PreparedItem.IsLoadOnDemandEnabled = true;
    }

    private async void TreeView_OnLoadOnDemand(object sender, RadRoutedEventArgs e)
    {
        e.Handled = true;

        if (e.OriginalSource is RadTreeViewItem { Item: UpdateFolderItem sourceItem })
        {
            await NewUpdateLibraryViewModel.LoadChildren(sourceItem);
        }

        // Load-on-demand is switched off after the first attempt, even for items that are not
        // folder items, so a later expansion does not load the children again.
        if (e.OriginalSource is RadTreeViewItem radTreeViewItem)
        {
            radTreeViewItem.IsLoadOnDemandEnabled = false;
        }
    }

    private async void NewUpdateLibraryWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The view model must be initialized before its selection is restored and before Roots is
        // bound to the tree.
        await _vm.Initialize();

        if (!_directMode)
        {
            await _vm.RestoreSelection();
        }

        TreeView.ItemsSource = _vm.Roots;
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

        // Direct mode runs the update from the Loaded handler itself, not through Task.Run as the
        // start button does.
        if (_directMode)
        {
            ShowProgress();
            CurrentProgressRing.IsIndeterminate = true;
            await InternalStartUpdateOperation();
        }
    }

    private void NewUpdateLibraryWindow_OnPreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);

        // Runs only when the update succeeded and reported new files; cancellation and errors
        // close the window with false.
        if (DialogResult.HasValue && DialogResult.Value && NewFiles.Count > 0)
        {
            GeneralAppHelpers.GeneralAddToDbDirect(NewFiles);
        }
    }

    private void RemoveUnavailable_OnChecked(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.UpdateLibraryRemoveUnavailable = true;
    }

    private void RemoveUnavailable_OnUnchecked(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.UpdateLibraryRemoveUnavailable = false;
    }

    private void ForceSync_OnChecked(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.UpdateLibraryForceSync = true;
    }

    private void ForceSync_OnUnchecked(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.UpdateLibraryForceSync = false;
    }

    private void RemoveUnavailableRoots_OnChecked(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.UpdateLibraryRemoveUnavailableRoots = true;
    }

    private void RemoveUnavailableRoots_OnUnchecked(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.UpdateLibraryRemoveUnavailableRoots = false;
    }

    private async Task InternalStartUpdateOperation()
    {
        _cancelTokenSource = new CancellationTokenSource();

        // This may run on a thread pool thread when started from the button, so UI changes are
        // marshalled.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            CurrentProgressRing.IsIndeterminate = true;
            TaskbarItemInfo!.ProgressState = TaskbarItemProgressState.Indeterminate;
            CancelButton.IsEnabled = true;
        });

        // The worker reports progress and checks for cancellation through this window's
        // interfaces.
        _worker.ProgressUpdater = this;
        _worker.Cancellation = this;

        var res = await PerformUpdateLibrary();
        // The views reload the updated library (before the new files, if any, are added).
        if (res) ServiceLocator.Instance.EventAggregator.Publish(new Helium.App.Infrastructure.Events.DatabaseUpdatedEvent());

        // Setting DialogResult to true here is what lets the closing handler add the new files.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            TaskbarItemInfo!.ProgressState = TaskbarItemProgressState.None;
            DialogResult = res;
            Close();
        });
    }

    private void UpdateProgress(AddProgressReport value)
    {
        // Step percentage, truncated: for Progress 3 and TotalSteps 8, 3 / 8 * 100 = 37.5, which
        // becomes 37.
        var progress = (int)Math.Truncate((double)value.Progress / value.TotalSteps * 100);
        string detailStr = string.Empty;

        ServiceLocator.Instance.Log!.Info($"Update library event code progress: {value.Progress}, total: {value.TotalProgress}");
        // Step 1 and step 3 use a determinate ring, and step 2 (metadata) an indeterminate one;
        // any other step leaves the ring as it is.
        switch (value.TotalProgress)
        {
            case 1 when CurrentProgressRing.IsIndeterminate:
                CurrentProgressRing.IsIndeterminate = false;
                break;
            case 2 when !CurrentProgressRing.IsIndeterminate:
                CurrentProgressRing.IsIndeterminate = true;
                break;
            case 3 when CurrentProgressRing.IsIndeterminate:
                CurrentProgressRing.IsIndeterminate = false;
                break;
        }
        
        try
        {
            // Steps with no entry here (5, 6 and anything above 8) keep the empty text, so only
            // the step suffix is shown.
            detailStr = value.TotalProgress switch
            {
                0 => string.Format(TranslationHelper.GetString("UL_ScanningExistingFiles", StringCasing.Normal), progress),
                1 => string.Format(TranslationHelper.GetString("UL_UpdatingExistingFiles", StringCasing.Normal), progress),
                2 => TranslationHelper.GetString("UpdatingMetadata"),
                3 => string.Format(TranslationHelper.GetString("UL_SearchingForNewFiles", StringCasing.Normal), progress),
                4 => string.Format(TranslationHelper.GetString("UL_RemovingFiles", StringCasing.Normal), progress),
                7 => TranslationHelper.GetString("AddFiles_PrecalcArtistInfo"),
                8 => TranslationHelper.GetString("AddFiles_UpdateArtistInfo"),
                _ => detailStr
            };

            // The step shown is the index plus one over 8; index 3 gives "Step 4/8".
            detailStr += $" - {TranslationHelper.GetString("Step")} {value.TotalProgress + 1}/{8}";

            // In step 3 the folder counter is one-based; SubValue 0 with SubTotal 5 gives "folder:
            // 1/5".
            if (value.TotalProgress == 3)
            {
                detailStr += $" folder: {value.SubValue + 1}/{value.SubTotal}";
            }
        }
        catch (Exception e)
        {
            ServiceLocator.Instance.Log.Warning($"Error in UpdateProgress: {e.Message}");
        }

        // Step 9 replaces the whole text, suffix included.
        if (value.TotalProgress == 9)
        {
            detailStr = $"Working...";
        }

        // Only a determinate ring receives numeric progress.
        if (!CurrentProgressRing.IsIndeterminate)
        {
            CurrentProgressRing.UpdateProgress(value.Progress, value.TotalSteps);
        }

        // The total ring has a maximum of 14, so step index 3 shows 4 of 14.
        TotalProgressRing.UpdateProgress(value.TotalProgress + 1, 14);

        CurrentStepTextBox.Text = detailStr;
        double curr = value.TotalProgress;
        // The taskbar uses the raw index over 8; index 4 gives 0.5.
        TaskbarItemInfo!.ProgressValue = curr / 8;
    }

    public CancellationToken GetCancellationToken => _cancelTokenSource!.Token;

    /// <summary>
    /// Single-value reports are ignored; only multi-step reports are shown.
    /// </summary>
    public void UpdateUi(int value) { }

    public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue, int subTotal)
    {
        var apr = new AddProgressReport
        {
            Progress = value,
            TotalSteps = totalSteps,
            TotalProgress = currentStep,
            SubValue = subValue,
            SubTotal = subTotal
        };

        // Invoke is synchronous, so the worker thread waits at Background priority until the UI
        // has applied the report.
        GeneralAppHelpers.CurrentDispatcher.Invoke(DispatcherPriority.Background, (Action)(() =>
        {
            UpdateProgress(apr);
        }));
    }

    private async Task<bool> PerformUpdateLibrary()
    {
        try
        {
            // The queue is captured so that the predicate passed to the worker can test whether a
            // file is already in the pending job queue.
            var pjq = ServiceLocator.Instance.PendingJobQueue;

            // Run the update
            var res = await _worker.PerformUpdate(_pathsToAdd, ServiceLocator.Instance.SupportedFileExtensions.AllAudioFilesFilterList, filename => pjq.FileExistsInQueue(filename));

            // Album and track caches are rebuilt only for the ids the worker reports as affected;
            // a null list skips that recache.
            var ab = ServiceLocator.Instance.AlbumViewBusiness;
            if (_worker.AffectedAlbumIds != null)
            {
                await ab.RecacheAlbumsAsync(_worker.AffectedAlbumIds.ToList());
            }

            var tb = ServiceLocator.Instance.TrackViewBusiness;
            if (_worker.AffectedTrackIds != null)
            {
                await tb.RecacheTracksAsync(_worker.AffectedTrackIds);
            }

            var affectedTracks = tb.GetTracksFromIdList(_worker.AffectedTrackIds);
            tb.CalculateUserTrackFields(ServiceLocator.Instance.TagToString, affectedTracks);

            // Stored for the closing handler, which adds these files once the window closes with
            // true.
            NewFiles = res;
            if (_worker.AffectedTrackIds != null)
            {
                ((App)Application.Current).SetUpdatedFiles(_worker.AffectedTrackIds.Count);
            }

            ((App)Application.Current).SetRemovedFiles(_worker.DeletedFiles);

            return true;
        }
        catch (OperationCanceledException)
        {
            // Cancellation returns false without showing a message, and the window closes quietly.
            return false;
        }
        catch (Exception ex)
        {
            // Any other error is shown on the UI thread and also returns false.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                MessageBoxWindow.ShowErrorMessage(GetType().FullName!, ex);
            });
            return false;
        }
    }

    private void TreeView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _vm.SelectedItem = (UpdateFolderItem)TreeView.SelectedItem;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        // The null check makes this a no-op before the first run.
        _cancelTokenSource?.Cancel();
    }

    /// <summary>
    /// Closes without running an update, so no new files are added.
    /// </summary>
    private void RadButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
    {
        WindowState = System.Windows.WindowState.Minimized;
    }

    private async void StartUpdateButtonClick(object sender, RoutedEventArgs e)
    {
        // With nothing selected the click is ignored and the tree stays visible.
        if (!_vm.AreAnyNodesSelected())
            return;

        ShowProgress();

        CurrentProgressRing.IsIndeterminate = true;

        // Yielding at ApplicationIdle lets the progress panel render before the work begins.
        await Dispatcher.Yield(DispatcherPriority.ApplicationIdle);

        _pathsToAdd = _vm.GetSelectedPaths;
        // Saving the selection lets a later, non-direct opening restore it.
        NewUpdateLibraryViewModel.SaveSelection(_pathsToAdd);

        // The update runs on the thread pool, which is why the operation marshals its UI updates.
        await Task.Run(async () =>
        {
            await InternalStartUpdateOperation();
        });
    }

    private void ShowProgress()
    {
        // Marshalled because the Loaded handler and the button handler both call this.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            MainGrid.Visibility = Visibility.Hidden;
            ProgressGrid.Visibility = Visibility.Visible;
        });
    }
}
