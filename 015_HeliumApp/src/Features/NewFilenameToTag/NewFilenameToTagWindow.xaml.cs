/*
 * Runs the filename-to-tag dialog: a track list control holds the rows and their tag view model,
 * and an embedded filename-to-tag pane edits the template for the active row. The window wires the
 * pane and the track list together by callbacks, so a template change on the pane recalculates the
 * rows and a row change refreshes the pane. Saving stores the picture and saves tags on a
 * background task with progress in a status line, then publishes events naming the affected albums
 * and closes with a true dialog result. If that task fails, the error is shown and the controls
 * are enabled again.
 */
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Telerik.Windows;
using Telerik.Windows.Controls;
using ParentOfTypeExtensions = Telerik.Windows.Controls.ParentOfTypeExtensions;

namespace Helium.App.Features.NewFilenameToTag
{
    /// <summary>
    /// Interaction logic for NewFilenameToTagWindow.xaml
    /// </summary>
    public partial class NewFilenameToTagWindow : ImBaseWindow
    {
        private IEventAggregator EventAggregator { get; set; }

        public NewFilenameToTagWindow()
        {
            InitializeComponent();
            Owner = (ContentControl) Application.Current.MainWindow;
            // The window binds straight to the track list's view model rather than to one of its
            // own.
            DataContext = TrackListControl.ViewModel;
            // Hands the window's menus to the view model so it can fill them with its tool
            // entries.
            TrackListControl.ViewModel.FillToolMenus(ApplyMenu, SwitchMenu, ExtractMenu, CalculateMenu);
            // FilenameToTagCommand (run on Loaded) opens the pane on the active row.
            TrackListControl.ViewModel.ShowFilenameToTagAction = ShowFilenameToTagPane;

            EventAggregator = ServiceLocator.Instance.EventAggregator;           
        }

        /// <summary>
        /// Rows are built from audio files before the dialog shows, so the grid is already filled
        /// when Loaded runs.
        /// </summary>
        public static async Task ShowFilenameToTag(IMFileList filenames)
        {
            var dlg = new NewFilenameToTagWindow();
            await dlg.PopulateFromFilenames(filenames);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Builds rows from existing tag items instead of reading audio files.
        /// </summary>
        public static void ShowFilenameToTag(List<TagItem> tags)
        {
            var dlg = new NewFilenameToTagWindow();
            dlg.Populate(tags);
            dlg.ShowDialog();
        }

        private void Populate(List<TagItem> tags)
        {
            TrackListControl.SetViewMode(TracklistViewMode.FilenameToTag);                    
            TrackListControl.ViewModel.PopulateFromFilenames(tags);
            TrackListControl.grid.ItemsSource = TrackListControl.ViewModel.Tags;
            // Both populate paths wire the same handlers; each dialog is a new instance, so the
            // subscriptions are made once per window.
            FilenameToTagEmbeddedControl.UpdateTemplateForItemAction += UpdateTemplateForItemAction;
            TrackListControl.OnShowFilenameToTagEmbeddedAction += ShowFilenameToTagPane;
            TrackListControl.OnUpdateFilenameToTag = UpdateFilenameToTagWithSelectedFile;
        }

        private async Task PopulateFromFilenames(IMFileList filenames)
        {
            TrackListControl.SetViewMode(TracklistViewMode.FilenameToTag);
            await TrackListControl.ViewModel.PopulateFromAudioFilesAsync(filenames);
            TrackListControl.grid.ItemsSource = TrackListControl.ViewModel.Tags;
            FilenameToTagEmbeddedControl.UpdateTemplateForItemAction += UpdateTemplateForItemAction;
            TrackListControl.OnShowFilenameToTagEmbeddedAction += ShowFilenameToTagPane;
            TrackListControl.OnUpdateFilenameToTag = UpdateFilenameToTagWithSelectedFile;
        }

        private void BrowseActive_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the folder of the active file; nothing happens while no file is shown.
            if (!string.IsNullOrEmpty(ActiveFiletextBlock.Text))
            {
                GeneralAppHelpers.OpenWindowsExplorer(System.IO.Path.GetDirectoryName(ActiveFiletextBlock.Text),
                    true);
            }
        }

        private void NewFilenameToTagWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }
        private void NewFilenameToTagWindow_Loaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
            // The first row is selected before the command runs, so the pane opens on that row.
            TrackListControl.SelectFirstItem();
            TrackListControl.ViewModel.FilenameToTagCommand.Execute(this);
        }

        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks can come from a menu item inside a drop-down button or from the button
            // itself; the parent lookup covers the first case and the fallback the second, and
            // either way the drop-down is closed.
            var button = (e.Source as Telerik.Windows.Controls.RadMenuItem).ParentOfType<Telerik.Windows.Controls.RadDropDownButton>();
            if (button == null)
            {
                button = e.Source as Telerik.Windows.Controls.RadDropDownButton;
            }

            if (button != null)
                button.IsOpen = false;

            var btn = e.Source as Telerik.Windows.Controls.RadDropDownButton;
            if (btn != null)
                btn.IsOpen = false;
        }

        private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
        {
            var button = (e.Source as Telerik.Windows.Controls.RadMenuItem).ParentOfType<Telerik.Windows.Controls.RadDropDownButton>();
            if (button != null)
                button.IsOpen = false;
        }

        private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            // The context menu is attached to the clicked grid; it is placed against that grid and
            // opened on a left click.
            var cmenu = RadContextMenu.GetContextMenu(grid);
            cmenu.PlacementTarget = grid;
            cmenu.IsOpen = true;
        }

        private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
        {
            // OriginalSource is the menu item actually clicked; its drop-down is closed before the
            // column chooser opens.
            var button = (e.OriginalSource as Telerik.Windows.Controls.RadMenuItem).ParentOfType<Telerik.Windows.Controls.RadDropDownButton>();
            if (button != null)
                button.IsOpen = false;

            TrackListControl.SelectColumns();
        }    

        private void CapSettings_OnClick(object sender, RadRoutedEventArgs e)
        {
            CapSettings.CapSettingsWindow.ShowCapSettings();
        }

        private void UpdateFilenameToTagWithSelectedFile()
        {
            var item = TrackListControl.ViewModel.ActiveTagItem;
            FilenameToTagEmbeddedControl.NewFileSelected(item);
        }

        /// <summary>
        /// The pane reports a new template and the full-path choice; both go on the active row, and
        /// the view model then recomputes the tags from that row.
        /// </summary>
        private void UpdateTemplateForItemAction(string template, bool useFullPath, Helium.FilenameToTag.ResultSet resultSet)
        {
            var tag = TrackListControl.ViewModel.ActiveTagItem;
            tag.UseFullPath = useFullPath;
            tag.Template = template;            
            TrackListControl.ViewModel.RecalculateTagsFromActiveItem();
        }

        /// <summary>
        /// Used by the Loaded command and by the track list's show event; it shows the pane, tells
        /// the track list the pane is open and loads the row into it.
        /// </summary>
        private void ShowFilenameToTagPane(TagItem tagItem)
        {
            FilenameToTagPane.Visibility = Visibility.Visible;
            TrackListControl.FilenameToTagVisible = true;
            FilenameToTagEmbeddedControl.NewFileSelected(tagItem);
        }

        private void CloseFn2tPane_Click(object sender, RoutedEventArgs e)
        {
            FilenameToTagPane.Visibility = Visibility.Collapsed;
            TrackListControl.FilenameToTagVisible = false;
        }

        private async void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Busy state is set here, and the failure path clears it before returning so the
            // controls are enabled again.
            InternalEnableState(true);
            StatusTextBlock.Text = string.Empty;
            StatusTextBlock.Visibility = Visibility.Visible;
            var success = false;
            // The work runs on a thread pool thread, so every update to controls goes through
            // InvokeOnUiThread.
            await Task.Run(async () =>
                {
                    try
                    {
                        // The picture goes into the rows first, so SaveTags writes it with the tags.
                        await TrackListControl.ViewModel.StorePicture();

                        await TrackListControl.ViewModel.SaveTags(new Action<int, int>(
                            (i, i1) =>
                            {
                                GeneralAppHelpers.InvokeOnUiThread(() =>
                                {
                                    // A report of (-1, -1) marks the database update phase;
                                    // otherwise i is the current file and i1 the total, so (3, 10)
                                    // shows "Saving file 3 of 10".
                                    if (i1 == -1 && i == -1)
                                    {
                                        StatusTextBlock.Text = "Updating database";
                                    }
                                    else
                                    {
                                        StatusTextBlock.Text = $"Saving file {i} of {i1}";
                                    }
                                });
                            }
                        ));

                        success = true;
                    }
                    catch (Exception ex)
                    {
                        // Errors are caught inside the task, so the await never throws; success
                        // stays false and the message box is shown on the UI thread.
                        GeneralAppHelpers.InvokeOnUiThread(() =>
                        {
                            MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex);
                        });
                    }               
                }
            );
            
            // After the await the handler is back on the UI thread, so the status line can be set
            // directly.
            StatusTextBlock.Visibility = Visibility.Collapsed;

            if (!success)
            {
                InternalEnableState(false);
                return;
            }

            // On success the busy state is left set, since the window closes right after the
            // events are published.
            var affectedAlbums = TrackListControl.ViewModel.AffectedAlbums();
            // Listeners get the affected albums first, then a request to return focus to the list
            // view.
            await EventAggregator.PublishAsync(new FilesTaggedEvent()
            {
                AffectedAlbums = affectedAlbums
            });
            await EventAggregator.PublishAsync(new SetFocusToListviewEvent());
            // A true dialog result tells the ShowDialog caller that the tags were saved.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Enables/disable UI elements
        /// </summary>
        /// <param name="isBusy">true if we are defaulting to the IsBusy state, false otherwise</param>
        private void InternalEnableState(bool isBusy)
        {
            // Marshals to the UI thread so it can be called from the background save; busy marks
            // the view model and disables the track list and the function panel.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                TrackListControl.ViewModel.IsBusy = isBusy;
                TrackListControl.IsEnabled = !isBusy;
                DockPanelFunctions.IsEnabled = !isBusy;
            });
        }

        /// <summary>
        /// Lets code outside the window toggle the same busy state.
        /// </summary>
        public void EnableState(bool isBusy)
        {
            InternalEnableState(isBusy);
        }
    }
}
