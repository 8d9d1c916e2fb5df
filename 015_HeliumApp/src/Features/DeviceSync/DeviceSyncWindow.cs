/*
 * Dialog for choosing what to copy to a device or an output folder, and for running that copy. The
 * window builds its view model from services resolved through ServiceLocator, hands it the list
 * box, and subscribes to its progress and close callbacks. Those callbacks update the progress
 * rings and status text on the UI thread and close the dialog with a message. Each static
 * ShowFileSync entry point creates the window and calls Populate first, so a new item is checked
 * against the loaded sync items before being added and saved with SaveTemplate. OK stores the
 * chosen conversion mode, checks the view model's preconditions and awaits the synchronization.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.UserControls;
using Helium.App.Models.Types;
using Helium.Models;
using Helium.Core.Utils.Win.Convert;
using Telerik.Windows.Controls;
using System.ComponentModel;

namespace Helium.App.Features.DeviceSync;

public partial class DeviceSyncWindow : ImBaseWindow
{
    /// <summary>
    /// Exposes the same instance used as DataContext, so the static entry points can edit its sync
    /// items after Populate.
    /// </summary>
    public DeviceSyncViewModel ViewModel => _vm;

    /// <summary>
    /// Created during field initialization, before the constructor body runs, from services
    /// resolved through the global ServiceLocator. DataContext and every handler in this window
    /// share this one instance.
    /// </summary>
    private readonly DeviceSyncViewModel _vm = new(ServiceLocator.Instance.Resolve<IMtpManager>(),
                                                   ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IUserVariables>());

    public DeviceSyncWindow()
    {
        InitializeComponent();
        Owner = (ContentControl)Application.Current.MainWindow;

        DataContext = _vm;

        ConversionModeComboBox.ItemsSource = _vm.ConversionItems;

        // Restores the last used conversion mode. If the stored number matches no item, the
        // first item is selected instead.
        var selectedItem = _vm.ConversionItems.FirstOrDefault(x =>
                                                                  (int)x.Mode ==
                                                                  HeliumGlobal.Instance.SyncEncodingMode)
                           ?? _vm.ConversionItems.FirstOrDefault();
        _vm.SelectedConversionComboItem = selectedItem;

        _vm.ListBox = SyncItemsListBox;

        // Every control update is run through InvokeOnUiThread. IsIndeterminate is written only
        // when the incoming flag differs from the ring's current state.
        _vm.ProgressAction += (message, currentStep, totalSteps, indeterminate, totalCurrentStep, totalTotalSteps) =>
            GeneralAppHelpers.InvokeOnUiThread(() => {
                                                   if (ProgressRing.IsIndeterminate != indeterminate)
                                                       ProgressRing.IsIndeterminate = indeterminate;

                                                   // currentStep is shifted by one for display:
                                                   // currentStep 2 with totalSteps 5 shows as step 3 of
                                                   // 5 on the ring and in the text. In indeterminate
                                                   // mode the ring's progress is left alone and only
                                                   // the message is shown, with null shown as an empty
                                                   // string.
                                                   if (!indeterminate)
                                                       ProgressRing.UpdateProgress(currentStep + 1, totalSteps);

                                                   // The overall ring takes its totals unchanged, with
                                                   // no +1 shift.
                                                   TotalProgressRing.UpdateProgress(totalCurrentStep, totalTotalSteps);
                                                   CurrentStepTextBox.Text = indeterminate ? message ?? ""
                                                       : $"{message} - step {currentStep + 1} of {totalSteps}";
                                               });

        // Called by the view model when synchronization ends. A false result appends the view
        // model's message on a new line after the error text. Both outcomes set DialogResult to
        // true before closing.
        _vm.CloseAction += (result, message) => {
            if (result)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("SynchronizationCompletedNoErrors"), "");
            }
            else
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("SynchronizationCompletedWithErrors") +
                                             "\n" + message, "");
            }

            DialogResult = true;
            Close();
        };

        // The two tab buttons act as a pair of exclusive toggles: selecting one clears the other
        // and shows only its own tab content.
        GeneralTabButton.OnSelected += (_, _) => {
            GeneralTabButton.IsSelected = true;
            OptionsTabButton.IsSelected = false;
            GeneralRadTabItem.Visibility = Visibility.Visible;
            OptionsTabItem.Visibility = Visibility.Collapsed;
        };

        OptionsTabButton.OnSelected += (_, _) => {
            GeneralTabButton.IsSelected = false;
            OptionsTabButton.IsSelected = true;
            GeneralRadTabItem.Visibility = Visibility.Collapsed;
            OptionsTabItem.Visibility = Visibility.Visible;
        };
    }

    public void Populate() => _vm.Populate();

    /// <summary>
    /// This overload opens the dialog modally, with the sync items loaded by Populate.
    /// </summary>
    public static void ShowFileSync()
    {
        var dialog = new DeviceSyncWindow();
        dialog.Populate();
        dialog.ShowDialog();
    }

    /// <summary>
    /// Adds each file as a Track item unless a Track with the same path already exists, compared
    /// case-insensitively under the current culture. It then saves the template without showing the
    /// window. An empty list adds nothing but still saves.
    /// </summary>
    public static void ShowFileSync(IMFileList fileList)
    {
        var dialog = new DeviceSyncWindow();
        dialog.Populate();

        if (fileList.Files.Count > 0)
            foreach (var file in fileList.Files)
                if (dialog.ViewModel.SyncItems.FirstOrDefault(x =>
                                                                  x.SyncItemType == SyncItemType.Track &&
                                                                  x.Path.Equals(file,
                                                                      StringComparison.CurrentCultureIgnoreCase)) ==
                    null)
                    dialog.ViewModel.SyncItems.Add(new SyncItem { Path = file, SyncItemType = SyncItemType.Track, DisplayName = file });

        dialog.ViewModel.SaveTemplate();
    }

    /// <summary>
    /// Adds the folder as a Folder item only if it exists on disk and no Folder item has the same
    /// path (case-insensitive). It then saves the template without showing the window.
    /// </summary>
    public static void ShowFileSync(string folder)
    {
        var dialog = new DeviceSyncWindow();
        dialog.Populate();
        if (Directory.Exists(folder) && dialog.ViewModel.SyncItems.FirstOrDefault(x =>
                                                                                      x.SyncItemType ==
                                                                                      SyncItemType.Folder &&
                                                                                      x.Path.Equals(folder,
                                                                                          StringComparison
                                                                                             .CurrentCultureIgnoreCase)) ==
            null)
            dialog.ViewModel.SyncItems.Add(new SyncItem { Path = folder, DisplayName = folder, SyncItemType = SyncItemType.Folder });

        dialog.ViewModel.SaveTemplate();
    }

    /// <summary>
    /// Albums are matched by database id, not by path, and a null album adds nothing. The display
    /// name joins artist and album name with " - ".
    /// </summary>
    public static void ShowFileSync(Helium.Abstractions.Interfaces.Models.INeonAlbum album)
    {
        var dialog = new DeviceSyncWindow();
        dialog.Populate();

        if (album != null && dialog.ViewModel.SyncItems.FirstOrDefault(x =>
                                                                           x.SyncItemType == SyncItemType.Album &&
                                                                           x.DatabaseId ==
                                                                           album.AlbumId) == null)
            dialog.ViewModel.SyncItems.Add(new SyncItem {
                                                            DatabaseId = album.AlbumId,
                                                            DisplayName = album.AlbumArtist + " - " + album.AlbumName,
                                                            SyncItemType = SyncItemType.Album
                                                        });

        dialog.ViewModel.SaveTemplate();
    }

    /// <summary>
    /// Works like the single-album overload for each album in the list. Duplicates within the list
    /// itself are also skipped, because each new item is already in SyncItems when the next album
    /// is checked.
    /// </summary>
    public static void ShowFileSync(List<HeliumAlbum> albums)
    {
        var dialog = new DeviceSyncWindow();
        dialog.Populate();

        if (albums != null)
            foreach (var album in albums)
                if (dialog.ViewModel.SyncItems.FirstOrDefault(x =>
                                                                  x.SyncItemType == SyncItemType.Album &&
                                                                  x.DatabaseId == album.AlbumId) == null)
                    dialog.ViewModel.SyncItems.Add(new SyncItem {
                                                                    DatabaseId = album.AlbumId,
                                                                    DisplayName = album.AlbumArtist + " - " +
                                                                        album.AlbumName,
                                                                    SyncItemType = SyncItemType.Album
                                                                });

        dialog.ViewModel.SaveTemplate();
    }

    /// <summary>
    /// Adds the playlist as a Playlist item keyed by its id; a null playlist or an existing id adds
    /// nothing.
    /// </summary>
    public static void ShowFileSync(HeliumPlaylist playlist)
    {
        var dialog = new DeviceSyncWindow();
        dialog.Populate();

        if (playlist != null && dialog.ViewModel.SyncItems.FirstOrDefault(x =>
                                                                              x.SyncItemType == SyncItemType.Playlist &&
                                                                              x.DatabaseId ==
                                                                              playlist.PlaylistId) == null)
            dialog.ViewModel.SyncItems.Add(new SyncItem {
                                                            DatabaseId = playlist.PlaylistId,
                                                            DisplayName = playlist.Name,
                                                            SyncItemType = SyncItemType.Playlist
                                                        });

        dialog.ViewModel.SaveTemplate();
    }

    /// <summary>
    /// Works like the playlist overload but adds a SmartPlaylist item. The duplicate check includes
    /// the item type, so a Playlist and a SmartPlaylist with the same id can both be present.
    /// </summary>
    public static void ShowFileSyncSmp(HeliumPlaylist playlist)
    {
        var dialog = new DeviceSyncWindow();
        dialog.Populate();

        if (playlist != null && dialog.ViewModel.SyncItems.FirstOrDefault(x =>
                                                                              x.SyncItemType ==
                                                                              SyncItemType.SmartPlaylist &&
                                                                              x.DatabaseId ==
                                                                              playlist.PlaylistId) == null)
            dialog.ViewModel.SyncItems.Add(new SyncItem {
                                                            DatabaseId = playlist.PlaylistId,
                                                            DisplayName = playlist.Name,
                                                            SyncItemType = SyncItemType.SmartPlaylist
                                                        });

        dialog.ViewModel.SaveTemplate();
    }

    /// <summary>
    /// As an async void click handler, its exceptions are caught here. The chosen mode is stored
    /// globally before the precondition check, so it is kept even when synchronization is refused.
    /// </summary>
    private async void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.SyncEncodingMode = (int)_vm.SelectedConversionComboItem.Mode;

        if (_vm.CanPerformSynchronization(out var message))
        {
            _vm.IsBusy = true;
            // Cancellation is only logged as a warning. Any other failure is reported in an error
            // dialog labelled with this window's type name.
            try
            {
                await _vm.PerformSynchronization(_vm.SelectedConversionComboItem.Mode);
            }
            catch (OperationCanceledException)
            {
                ServiceLocator.Instance.Log.Warning("Synchronization was cancelled");
            }
            catch (Exception ex)
            {
                GeneralAppHelpers.InvokeOnUiThread(() => { MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex); });
            }
        }
        else
        {
            // message is filled by CanPerformSynchronization when it returns false.
            MessageBox.Show(message);
        }
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Cancel keeps the edited item list: the template is saved before the window closes with
        // DialogResult false.
        _vm.SaveTemplate();
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Unlike CancelButton_OnClick, this leaves the window open and only asks the view model to
    /// cancel.
    /// </summary>
    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e) => _vm.Cancel();

    private void DeviceSyncWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // State is restored under the type's full name, the same key SaveWindowState uses on
        // close.
        GeneralAppHelpers.RestoreWindowState(this, GetType().FullName);

        // The saved target is selected: the folder on disc, or the MTP storage when that device is connected.
        SyncModeCombo.ItemsSource = _vm.SyncDestinations;
        // If the saved MTP name and root path match no current destination, SelectedItem becomes
        // null. The selection handler then exits at its type check, and the model's saved values
        // stay as they were.
        SyncModeCombo.SelectedItem = _vm.Model.SyncToMtp
            ? _vm.SyncDestinations.FirstOrDefault(x => x.Name == _vm.Model.MtpName && x.RootPath == _vm.Model.MtpRootPath)
            : _vm.SyncDestinations.FirstOrDefault();
    }

    /// <summary>
    /// The first entry syncs to the folder typed below; any other to that MTP device's storage.
    /// </summary>
    private void SyncModeCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (SyncModeCombo.SelectedItem is not SyncDestination destination)
            return;

        // Index 0 is the folder destination. Switching back to it clears only SyncToMtp; the
        // previous MTP name and root path stay in the model.
        _vm.Model.SyncToMtp = SyncModeCombo.SelectedIndex > 0;
        if (_vm.Model.SyncToMtp)
        {
            _vm.Model.MtpName = destination.Name;
            _vm.Model.MtpRootPath = destination.RootPath;
        }

        // The output folder box is editable only for folder sync.
        OutputFolderTb.IsEnabled = !_vm.Model.SyncToMtp;
    }

    private void DeviceSyncWindow_OnClosed(object sender, WindowClosedEventArgs e) =>
        GeneralAppHelpers.SaveWindowState(this, GetType().FullName);
}
