/*
 * Hosts an embedded tag editor around TrackListControl and its view model, with an album pane, a
 * grouped-album list, a filename-to-tag pane and download menus. The constructor takes its
 * services from ServiceLocator and binds the control to the view model. InitFromFiles wires the
 * view model's callbacks, hands it the file list (grouped or not) and awaits InternalLoadFiles,
 * which loads tags off the UI thread and then fills the album pane and the grid. Saving writes the
 * album pane back, stores the picture, saves the tags on a background task, publishes events and
 * calls CloseAction(true). A confirmed cancel stops playback, clears temporary pictures and calls
 * CloseAction(false). Pane widths and album pane visibility are kept in HeliumGlobal.Instance, so
 * they carry over between editor instances.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.CapSettings;
using Helium.App.Features.CDRipperDownload;
using Helium.App.Features.TagDownloader;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.Types;
using Helium.FilenameToTag;
using ZalreLia.Abstractions.Types;
using BrateRix.Abstractions.Entities;
using MdXaml;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace Helium.App.UserControls.EmbeddedTagEditor;

public partial class EmbeddedTrackEditorUserControl : UserControl
{
    /// <summary>
    /// Playback is stopped through this player before a save and on a confirmed cancel.
    /// </summary>
    private readonly IBassPlayer _player;
    /// <summary>
    /// Set to true when the user answers No to the close confirmation, and read by the host through
    /// CancelWindowClose; it is reset to false before each close that follows a save or a Yes.
    /// </summary>
    private bool _cancelWindowClose;
    /// <summary>
    /// Computed once, from the constructor, and never refreshed; it decides whether the download
    /// drop-down offers the lyrics entry.
    /// </summary>
    private bool _hasLyricsPlugins;

    #region Services
    private ITagDownloaderEngine TagDownloaderEngine { get; }
    
    private IEventAggregator EventAggregator { get; }

    private IHeliumDownloadPluginEngine HeliumDownloadPluginEngine { get; }

    private IImLog Log { get; }
    #endregion
    #region Actions and properties
    /// <summary>
    /// Called with false after a confirmed cancel and with true after a successful save; what
    /// closing means is left to the host.
    /// </summary>
    public Action<bool> CloseAction { get; set; }

    /// <summary>
    /// Consulted at the start of SaveButton_Click; only an explicit false stops the save, while a
    /// null delegate or true lets it go on.
    /// </summary>
    public Func<bool> CanCloseFunc { get; set; }

    /// <summary>
    /// Raised by the diff button and by AutoCompareResults.
    /// </summary>
    public Action ShowDiffAction { get; set; }

    public bool IsEmbedded { get; set; }
    #endregion

    /// <summary>
    /// Remembered width of the grouped-album column, restored by AdjustAlbumListPane when that
    /// column is shown again.
    /// </summary>
    private double _downloadPaneWidth = 200;

    public EmbeddedTrackEditorUserControl()
    {
        InitializeComponent();

        _player = ServiceLocator.Instance.BassPlayer;
        EventAggregator = ServiceLocator.Instance.EventAggregator;
        TagDownloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
        Log = ServiceLocator.Instance.Resolve<IImLog>();
        HeliumDownloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;

        DataContext = TrackListControl.ViewModel;

        // Must come after the HeliumDownloadPluginEngine assignment above, because it reads that
        // engine.
        InitLyricsPlugins();

        // Routes the view model's download request to the same handler as the menu entry; passing
        // nulls is harmless because that handler reads neither argument.
        TrackListControl.ViewModel.LsbDownloadAction += () => { DownloadButtonBase_OnClick(null, null); };
        TrackListControl.ViewModel.FillToolMenus(ApplyMenu, SwitchMenu, ExtractMenu, CalculateMenu);

        // The album pane shows the editor's picture and takes a new one (pick, paste or drop) for every row.
        TrackListControl.ViewModel.PropertyChanged += (_, e) =>
        {
            // Only SelectedPicture changes are acted on, and the image update goes through
            // InvokeOnUiThread before AlbumImage is touched.
            if (e.PropertyName == nameof(Features.TagEditorVm.SelectedPicture))
                GeneralAppHelpers.InvokeOnUiThread(() => AlbumImage.ShowFile(TrackListControl.ViewModel.SelectedPicture));
        };
        AlbumImage.PictureSelectedAction = file => TrackListControl.ViewModel.InternalUpdateAlbumPictureFromFile(file);

        Unloaded += EmbeddedTrackEditorUserControl_Unloaded;
    }

    /// <summary>
    /// Setting each callback to null drops every handler at once, including the ones added by Init,
    /// InitFromTags and InitFromFiles.
    /// </summary>
    private void EmbeddedTrackEditorUserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribe from ViewModel events to prevent memory leaks
        TrackListControl.ViewModel.LsbDownloadAction = null;
        TrackListControl.ViewModel.SetAnimationState = null;
        TrackListControl.ViewModel.SetProgressStyleAction = null;
        TrackListControl.ViewModel.ProgressAction = null;
        TrackListControl.ViewModel.ApplyChangesAction = null;
        TrackListControl.ViewModel.SelectPreviousAlbumAction = null;
        TrackListControl.ViewModel.SelectNextAlbumAction = null;
    }
    
    /// <summary>
    /// Read by the host after a close attempt, to decide whether to veto closing the window.
    /// </summary>
    public bool CancelWindowClose => _cancelWindowClose;

    /// <summary>
    /// Sets the files without grouping and does not load them; IsBusy is left true until
    /// InternalLoadFiles, SetDownloadedData or EnableState(false) clears it. The no-op
    /// ApplyChangesAction handler means an apply request from the view model does nothing here,
    /// unlike in InitFromFiles where it saves.
    /// </summary>
    public void Init(IMFileList files)
    {
        TrackListControl.ViewModel.SetSourceFileList(files, false);
        TrackListControl.EnableGain();
        TrackListControl.ViewModel.IsBusy = true;
        TrackListControl.ViewModel.SetAnimationState += _ => {};
        TrackListControl.GetAlbumPictureAction += () =>  TrackListControl.ViewModel.SelectedPicture;
        TrackListControl.SetViewMode(TracklistViewMode.TagEditor);
        TrackListControl.ViewModel.ApplyChangesAction += () => {  };
    }

    /// <summary>
    /// Same setup as Init, but without SetSourceFileList, so the view model must already hold the
    /// tags to edit.
    /// </summary>
    public void InitFromTags()
    {
        TrackListControl.EnableGain();
        TrackListControl.ViewModel.IsBusy = true;
        TrackListControl.ViewModel.SetAnimationState += _ => {};
        TrackListControl.GetAlbumPictureAction += () =>  TrackListControl.ViewModel.SelectedPicture;
        TrackListControl.SetViewMode(TracklistViewMode.TagEditor);
        TrackListControl.ViewModel.ApplyChangesAction += () => {  };
    }
    
    /// <summary>
    /// Runs for the first load and again each time a grouped album is selected. It loads tags in
    /// the background, then picks the album pane layout, rebinds the grid and re-enables the
    /// function dock.
    /// </summary>
    private async Task InternalLoadFiles()
    {
        var viewModel = TrackListControl?.ViewModel;
        if (viewModel == null)
        {
            Log.Warning("TrackListControl or ViewModel is null at start of InternalLoadFiles");
            return;
        }

        // The pane is rebuilt for the track list before loading and filled after it by
        // PopulateFromViewModel.
        AlbumRsbPane.Populate(TrackListControl, false);

        TrackListControl.EnableGain();
        viewModel.IsBusy = true;
        
        var sw = new Stopwatch();
        sw.Start();
        
        StatusTextBlock.Visibility = Visibility.Visible;
        if (TrackListControl.grid != null)
        {
            TrackListControl.grid.IsBusy = true;
        }

        try
        {
            // Task.Run keeps the load off the UI thread, and each progress report is sent back to
            // it; for c = 3 and t = 12 the ring reads "File 3 of 12" and the status "Loading file
            // 3 of 12".
            await Task.Run(async () =>
            {
                await viewModel.LoadDataAsync((c, t) =>
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        ProgressRing.SubtitleProgressText = $"File {c} of {t}";
                        ProgressRing.UpdateProgress(c, t);
                        StatusTextBlock.Text = $"Loading file {c} of {t}";
                    });
                });
            });

            StatusTextBlock.Visibility = Visibility.Collapsed;
            if (TrackListControl.grid != null)
            {
                TrackListControl.grid.IsBusy = false;
            }
            // Logs the load time in milliseconds, then restarts the watch to time the remaining
            // steps.
            Log.Debug("Te(1):" + sw.ElapsedMilliseconds);
            sw.Restart();

            // The album pane is filled only for one album with at least one tag; the visibility
            // choice below depends on IsOneAlbum alone.
            if (viewModel.Tags != null && viewModel.Tags.Count > 0 && viewModel.IsOneAlbum)
            {
                AlbumRsbPane.PopulateFromViewModel();
                sw.Restart();
            }

            if (viewModel.IsOneAlbum)
            {
                // Restores the user's saved preference for a single album.
                viewModel.AlbumPaneVisible = HeliumGlobal.Instance.AlbumPaneVisible;
                AlbumPaneButton.IsChecked = viewModel.AlbumPaneVisible;
                SetAlbumPaneVisibility();
            }
            else
            {
                // Several albums always hide the pane; HideAlbumPane does not write to
                // HeliumGlobal, so the saved preference survives.
                HideAlbumPane();
            }

            if (TrackListControl.grid != null)
            {
                // Rebinding makes the grid show the Tags collection for the current album, which
                // changes after SetActiveAlbum.
                TrackListControl.grid.ItemsSource = viewModel.Tags;
                TrackListControl.grid.Rebind();
            }
            
            TrackListControl.Visibility = Visibility.Visible;
            DockPanelFunctions.IsEnabled = true;
            
            viewModel.IsBusy = false;
            Log.Debug("Te(3):" + sw.ElapsedMilliseconds);
            
            // File.Exists is false for null, empty or missing paths, so any of these falls back to
            // the default image.
            if (!File.Exists(viewModel.SelectedPicture))
            {
                viewModel.SetDefaultImage();
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so awaiting callers such as InitFromFiles carry
            // on; only the busy flags are reset.
            Log.Warning("Error in InternalLoadFiles: " + ex.Message);
            if (TrackListControl?.grid != null)
            {
                TrackListControl.grid.IsBusy = false;
            }

            if (viewModel != null)
            {
                viewModel.IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Collapses the splitter and the album column to zero width and gives the content column the
    /// full star width.
    /// </summary>
    private void HideAlbumPane()
    {
        GridSplitter.Width = 0;
        AlbumPaneCd.Width = new GridLength(0);
        ContentCd.Width = new GridLength(1, GridUnitType.Star);
        ContentCd.SetValue(Grid.ColumnSpanProperty, 3);
        GridSplitter.Visibility = Visibility.Collapsed;
        AlbumPane.Visibility = Visibility.Collapsed;
    }
    
    #region Menus

    /// <summary>
    /// Async void, so callers cannot await the load. Handlers are attached before SetSourceFileList
    /// so nothing raised during setup or loading is missed. In grouped mode the closing
    /// SelectedIndex = 0 raises GroupedAlbumsSelectionChanged, which activates album 0 and loads it
    /// again.
    /// </summary>
    public async void InitFromFiles(IMFileList files, bool forceNoGrouping)
    {
        FilenameToTagEmbeddedControl.UpdateTemplateForItemAction += UpdateTemplateForItemAction;
        TrackListControl.OnShowFilenameToTagEmbeddedAction += ShowFilenameToTagPane;
        TrackListControl.ViewModel.ShowFilenameToTagAction = ShowFilenameToTagPane;

        TrackListControl.ViewModel.SetAnimationState += _ => {};
        // An indeterminate state uses NavLineBrush and a determinate one TotalProgressBrush; the
        // cast throws if the found resource is not a SolidColorBrush.
        TrackListControl.ViewModel.SetProgressStyleAction += isIndeterminate =>
        {
            if (isIndeterminate)
            {
                var lb = (SolidColorBrush)Application.Current.FindResource("NavLineBrush");

                ProgressRing.ProgressColor = lb;
                ProgressRing.IsIndeterminate = true;
            }
            else
            {
                var lb = (SolidColorBrush)Application.Current.FindResource("TotalProgressBrush");

                ProgressRing.ProgressColor = lb;
                ProgressRing.IsIndeterminate = false;
            }
        };
        // Unlike the load callback, this updates ProgressRing directly, so it relies on being
        // invoked on the UI thread.
        TrackListControl.ViewModel.ProgressAction += (c, t) =>
        {
            ProgressRing.SubtitleProgressText = $"File {c} of {t}";
            ProgressRing.UpdateProgress(c, t);
        };
        TrackListControl.GetAlbumPictureAction += () =>  TrackListControl.ViewModel.SelectedPicture;
        TrackListControl.OnUpdateFilenameToTag = UpdateFilenameToTagWithSelectedFile;
        TrackListControl.SetViewMode(TracklistViewMode.TagEditor);

        DataContext = TrackListControl.ViewModel;

        // In this mode an apply request from the view model runs the full save-and-close path.
        TrackListControl.ViewModel.ApplyChangesAction += () => { SaveButton_Click(this, new RoutedEventArgs()); };

        AnimationManager.SetAnimationSelector(SwitchMenu, null);
        AnimationManager.SetAnimationSelector(ExtractMenu, null);

        TrackListControl.SetDownloadInfoAction(() => { DownloadButtonBase_OnClick(null, null); });

        // For example, grouping enabled globally with forceNoGrouping true still loads the files
        // ungrouped.
        bool groupTheFiles = HeliumGlobal.Instance.GroupedTeModeEnabled;
        if (forceNoGrouping)
        {
            groupTheFiles = false;
        }

        SaveButton.IsEnabled = CancelButton.IsEnabled = true;
        TrackListControl.ViewModel.SetSourceFileList(files, groupTheFiles);
        // GroupedMode is read back after SetSourceFileList, so the album list column follows what
        // the view model actually chose.
        AdjustAlbumListPane(TrackListControl.ViewModel.GroupedMode);

        // The button stays hidden, but the pane flag and the button's checked state follow grouped
        // mode.
        DownloadPaneButton.Visibility = Visibility.Collapsed;
        TrackListControl.ViewModel.DownloadPaneVisible = TrackListControl.ViewModel.GroupedMode;
        DownloadPaneButton.IsChecked = TrackListControl.ViewModel.GroupedMode;

        // Stepping SelectedIndex raises GroupedAlbumsSelectionChanged, which loads the
        // neighbouring album.
        TrackListControl.ViewModel.SelectPreviousAlbumAction += () =>
        {
            var sel = AlbumsGroupedPane.SelectedIndex;
            AlbumsGroupedPane.SelectedIndex = sel - 1;
        };

        TrackListControl.ViewModel.SelectNextAlbumAction += () =>
        {
            var sel = AlbumsGroupedPane.SelectedIndex;
            AlbumsGroupedPane.SelectedIndex = sel + 1;
        };
        
        await InternalLoadFiles();

        if (TrackListControl.ViewModel.GroupedMode)
        {
            AlbumsGroupedPane.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Replaces the source list without grouping and without loading it.
    /// </summary>
    public void SetFileList(IMFileList fileList)
    {
        TrackListControl.ViewModel.SetSourceFileList(fileList, groupFiles: false);
    }

    /// <summary>
    /// Hides the download, filename-to-tag and tools entries and zeroes three rows. The album pane
    /// is forced visible, and SetAlbumPaneVisibility also writes that true into the global
    /// preference.
    /// </summary>
    public void SimpleMode()
    {
        DownloadPaneButton.Visibility = Visibility.Collapsed;
        FN2TButton.Visibility = Visibility.Collapsed;
        DownloadButton.Visibility = Visibility.Collapsed;
        ToolsButton.Visibility = Visibility.Collapsed;
        SelectedFileRd.Height = new GridLength(0);
        BottomButtonsRd.Height = new GridLength(0);
        PlayerRd.Height = new GridLength(0);
        BrowseFilePane.Visibility = Visibility.Collapsed;

        AdjustAlbumListPane(false);
        TrackListControl.ViewModel.AlbumPaneVisible = true;

        AlbumPaneButton.IsChecked = true;
        AlbumPaneButton.Visibility = Visibility.Visible;
        SetAlbumPaneVisibility();
        DockPanelFunctions.IsEnabled = true;
    }

    /// <summary>
    /// Loads the current tags with no progress display, then merges the plugin result. The load
    /// must finish first so the plugin tracks land on loaded rows, and Populate must run before
    /// PopulateFromAlbumInformation fills the rebuilt pane.
    /// </summary>
    public async Task SetDownloadedData(PluginAlbumInformation res, bool cdRipMode)
    {
        AlbumRsbPane.Populate(TrackListControl, false);

        await TrackListControl.ViewModel.LoadDataAsync((_, _) =>
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
            });
        });

        TrackListControl.grid.ItemsSource = TrackListControl.ViewModel.Tags;
        TrackListControl.grid.Rebind();
        TrackListControl.Visibility = Visibility.Visible;
        // Overwrite mode is set before AddPluginTracks, so plugin values replace the existing ones
        // in the rows.
        TrackListControl.ViewModel.PluginMergeMode =
            PluginMergeMode.Overwrite;
        TrackListControl.AddPluginTracks(res.TrackList, cdRipMode);
        AlbumRsbPane.PopulateFromAlbumInformation(res, PluginMergeMode.Overwrite);
        TrackListControl.ViewModel.InternalUpdateAlbumPictureFromFile(res.PictureFile);
        TrackListControl.ViewModel.IsBusy = false;
    }

    /// <summary>
    /// Saves like the Save button but does not close, report progress or re-enable the controls;
    /// IsBusy and the disabled dock remain as set here.
    /// </summary>
    public async Task StoreChanges()
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            TrackListControl.ViewModel.IsBusy = true;
            DockPanelFunctions.IsEnabled = false;
        });

        // The album pane is populated only for a single album, so only then are its edits copied
        // back before saving.
        if (TrackListControl.ViewModel.IsOneAlbum)
        {
            AlbumRsbPane.StoreContents();
        }

        // Set inside the background task and read after the await, so the events are published
        // only after a save that did not throw.
        var ok = false;
        await Task.Run(async () =>
        {
            try
            {
                // The picture goes into the rows first, so SaveTags writes it with the tags.
                await TrackListControl.ViewModel.StorePicture();

                await TrackListControl.ViewModel.SaveTags(((_, _) =>
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                    });
                }));

                ok = true;
            }
            catch (Exception ex)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
                });
            }
        });

        if (ok)
        {
            await EventAggregator.PublishAsync(new FilesTaggedEvent());
            await EventAggregator.PublishAsync(new SetFocusToListviewEvent());
            Log.Info("StoreChanges, SetFocusToListviewEvent");
            await EventAggregator.PublishAsync(new SetFocusToListviewEvent());
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Closes whichever drop-down hosted the click, whether the source is a menu item inside a
    /// drop-down button or the button itself.
    /// </summary>
    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        var btn = e.Source as RadMenuItem;
        if (btn is not null)
        {
            var dd = btn.ParentOfType<RadDropDownButton>();
            if (dd is not null)
            {
                dd.IsOpen = false;
            }
        }

        var ddBtn = e.Source as RadDropDownButton;
        if (ddBtn is not null)
        {
            ddBtn.IsOpen = false;
        }
    }

    /// <summary>
    /// Closes the drop-down button that owns the clicked menu item; a source that is not inside one
    /// is ignored.
    /// </summary>
    private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
    {
        var bt = e.Source as RadMenuItem;

        var dd = bt?.ParentOfType<RadDropDownButton>();
        if (dd is null)
        {
            return;
        }

        dd.IsOpen = false;
    }

    /// <summary>
    /// The view model flag is flipped first, because SetAlbumPaneVisibility reads it to lay out the
    /// columns and save the preference.
    /// </summary>
    private void AlbumPaneButton_OnClick(object sender, RoutedEventArgs e)
    {
        TrackListControl.ViewModel.AlbumPaneVisible = !TrackListControl.ViewModel.AlbumPaneVisible;
        SetAlbumPaneVisibility();
    }

    /// <summary>
    /// Saves the visibility globally. When hiding, widths of 1 or less are not saved, so a
    /// collapsed column never overwrites a real width. When showing, a stored width of 1 or less
    /// falls back to 256: a stored 0 gives 256, a stored 300 gives 300.
    /// </summary>
    private void SetAlbumPaneVisibility()
    {
        HeliumGlobal.Instance.AlbumPaneVisible = TrackListControl.ViewModel.AlbumPaneVisible;
        if (!TrackListControl.ViewModel.AlbumPaneVisible)
        {
            HeliumGlobal.Instance.ContentWidth = ContentCd.Width.Value;
            if (AlbumPaneCd.Width.Value > 1)
            {
                HeliumGlobal.Instance.AlbumPaneRsbWidth = AlbumPaneCd.Width.Value;
            }
            HideAlbumPane();
        }
        else
        {
            ContentCd.SetValue(Grid.ColumnSpanProperty, 1);
            GridSplitter.Width = 5;
            ContentCd.Width = new GridLength(1, GridUnitType.Star);
            var albumPaneRsbWidth = HeliumGlobal.Instance.AlbumPaneRsbWidth;
            if (albumPaneRsbWidth <= 1)
            {
                albumPaneRsbWidth = 256;
            }
            AlbumPaneCd.Width = new GridLength(albumPaneRsbWidth);
            GridSplitter.Visibility = Visibility.Visible;
            AlbumPane.Visibility = Visibility.Visible;
        }
    }
    
    /// <summary>
    /// Hiding captures the current width and turns 10 or less into 200, leaves AlbumsGroupedPane's
    /// own Visibility unchanged and zeroes the column. Showing restores the captured width, with
    /// anything under 10 replaced by 200; for example, a captured 5 reopens at 200.
    /// </summary>
    private void AdjustAlbumListPane(bool isVisible)
    {
        if (isVisible)
        {
            AlbumsGroupedPane.Visibility = Visibility.Visible;
            GridSplitterDownload.Visibility = Visibility.Visible;

            if (_downloadPaneWidth < 10)
            {
                _downloadPaneWidth = 200;
            }

            DownloadPaneCd.Width = new GridLength(_downloadPaneWidth);
        }
        else
        {
            _downloadPaneWidth = DownloadPaneCd.Width.Value;
            if (_downloadPaneWidth <= 10)
            {
                _downloadPaneWidth = 200;
            }

            GridSplitterDownload.Visibility = Visibility.Collapsed;

            DownloadPaneCd.Width = new GridLength(0);
        }
    }

    /// <summary>
    /// Only flips the view model flag; no layout is changed here.
    /// </summary>
    private void DownloadPaneButton_OnClick(object sender, RoutedEventArgs e)
    {
        TrackListControl.ViewModel.DownloadPaneVisible = !TrackListControl.ViewModel.DownloadPaneVisible;
    }
    
    /// <summary>
    /// Opens the context menu attached to the clicked grid, placed at that grid.
    /// </summary>
    private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var img = sender as Grid;
        var cogMenu = RadContextMenu.GetContextMenu(img);
        cogMenu.PlacementTarget = img;
        cogMenu.IsOpen = true;
    }

    /// <summary>
    /// The drop-down is closed before the column chooser opens, so it does not stay open behind it.
    /// </summary>
    private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
    {
        var btn = e.OriginalSource as RadMenuItem;

        var dd = btn?.ParentOfType<RadDropDownButton>();
        if (dd is not null)
        {
            dd.IsOpen = false;
        }

        TrackListControl.SelectColumns();
    }

    /// <summary>
    /// A false return from EditTemplate leaves the pane untouched. Otherwise the pane is rebuilt
    /// from the new template and then refilled from the view model, in that order, because Populate
    /// recreates the fields.
    /// </summary>
    private void EditRsbFields_Click(object sender, RadRoutedEventArgs e)
    {
        var btn = e.OriginalSource as RadMenuItem;

        var dd = btn?.ParentOfType<RadDropDownButton>();
        if (dd is not null)
        {
            dd.IsOpen = false;
        }
        
        if (!AlbumRsbPane.EditTemplate(false))
        {
            return;
        }

        AlbumRsbPane.Populate(TrackListControl, false);
        AlbumRsbPane.PopulateFromViewModel();
    }
    
    private void CapSettings_OnClick(object sender, RadRoutedEventArgs e)
    {
        CapSettingsWindow.ShowCapSettings();
    }
    
    /// <summary>
    /// The menu is rebuilt on every opening, and the selected files are read when an app is
    /// clicked, not when the menu opens.
    /// </summary>
    private void ToolsMenu_OnOpened(object sender, RoutedEventArgs e)
    {
        MenuBuilder.BuildExternalAppsMenu(ExtAppsRootMenu, app =>
        {
            var fileList = TrackListControl.ViewModel.GetSelectedFileList();
            GeneralAppHelpers.StartApplicationHook(app, fileList);
        });
    }

    /// <summary>
    /// Takes an undo snapshot before the download so its changes can be reverted, then opens the
    /// Discogs downloader on the current selection. For example, selected rows {4, 5, 6} give
    /// fromRow 4 and numRows 3, while no selection gives 0 and 0.
    /// </summary>
    private void DownloadButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DownloadButton.IsOpen = false;
        
        TrackListControl.ViewModel.CreateUndoData();
        
        var viewModel = TrackListControl.ViewModel;
        int fromRow = viewModel.SelectedRows != null && viewModel.SelectedRows.Count > 0 ? viewModel.SelectedRows.First() : 0;
        int numRows = viewModel.SelectedRows?.Count ?? 0;
        int selectedCellRow = viewModel.SelectedCells != null && viewModel.SelectedCells.Count > 0 ? viewModel.SelectedCells.First().Row : 0;
        var (result, url) = CdRipperDownloadWindow.InvokeCdRipDownloader(
            TrackListControl.ViewModel, TagDownloaderSource.Discogs, string.Empty, fromRow, false,
            numRows, selectedCellRow, false);
        if (!result) return;

        AlbumRsbPane.PopulateFromViewModel();
        // A returned picture ending in "no-album.jpg" (case-insensitive) is ignored, and the
        // current picture is kept.
        var noAlbum = !string.IsNullOrEmpty(url) && url.EndsWith("no-album.jpg", StringComparison.CurrentCultureIgnoreCase);
        if (!string.IsNullOrEmpty(url) && !noAlbum)
        {
            TrackListControl.ViewModel.SelectedPicture = url;
        }
        // The first row's release type, narrowed to a byte, is applied to the whole active album.
        if (TrackListControl.ViewModel.Tags is not null && TrackListControl.ViewModel.Tags.Count > 0)
        {
            var rt = TrackListControl.ViewModel.Tags[0].ReleaseType;
            TrackListControl.ViewModel.UpdateReleaseTypeForActiveAlbum((byte)rt);
        }
    }

    /// <summary>
    /// Opens Explorer on the folder of the file path shown in ActiveFiletextBlock; an empty text
    /// does nothing.
    /// </summary>
    private void BrowseActive_OnClick(object sender, RoutedEventArgs e)
    {
        if (!string.IsNullOrEmpty(ActiveFiletextBlock.Text))
        {
            GeneralAppHelpers.OpenWindowsExplorer(Path.GetDirectoryName(ActiveFiletextBlock.Text), true);
        }
    }

    /// <summary>
    /// Refuses to close while a BPM calculation is running, and tells the user why.
    /// </summary>
    private bool CanCloseTagEditor
    {
        get
        {
            if (TrackListControl.ViewModel.IsCalculateBpmRunning)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("CalcBpmCloseWarning"), "");
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Clears the veto first, so an earlier No is not left over. Only a Yes in the confirm callback
    /// sets shouldClose, and a No sets _cancelWindowClose so the host can veto its own close.
    /// </summary>
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        _cancelWindowClose = false;
        if (!CanCloseTagEditor)
        {
            return;
        }

        var shouldClose = false;

        RadWindow.Confirm("Close the Tag editor?", (_, args) =>
        {
            if (args.DialogResult == true)
            {
                _cancelWindowClose = false;
                shouldClose = true;
                return;
            }

            _cancelWindowClose = true;
        });
        
        if (!shouldClose)
        {
            return;
        }
        
        // Both buttons are disabled so teardown cannot be started twice or raced by a save.
        CancelButton.IsEnabled = false;
        SaveButton.IsEnabled = false;
        
        _player.StopSole();

        GeneralAppHelpers.ClearTempPictures();

        CloseAction?.Invoke(false);
    }

    /// <summary>
    /// A failure to cancel is only logged, so the editor stays usable.
    /// </summary>
    private void CancelTask_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            TrackListControl.ViewModel.CancelTask();
        }
        catch (Exception ex)
        {
            Log.Warning("Error cancelling task: " + ex.Message);
        }
    }

    /// <summary>
    /// Applies all four flags in one UI-thread call; busy disables the play bar, the content grid
    /// and the function dock together.
    /// </summary>
    private void InternalEnableState(bool isBusy)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            TrackListControl.ViewModel.IsBusy = isBusy;
            Playbar.IsEnabled = !isBusy;
            ContentGrid.IsEnabled = !isBusy;
            DockPanelFunctions.IsEnabled = !isBusy;
        });
    }

    public void EnableState(bool isBusy)
    {
        InternalEnableState(isBusy);
    }

    /// <summary>
    /// Async void event handler, also reached through ApplyChangesAction. The controls are
    /// disabled, the album pane is copied back for a single album and playback is stopped before
    /// the background save starts.
    /// </summary>
    private async void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        if (CanCloseFunc?.Invoke() == false)
        {
            return;
        }
        
        InternalEnableState(true);
        CancelButton.IsEnabled = false;
        SaveButton.IsEnabled = false;

        if (TrackListControl.ViewModel.IsOneAlbum)
        {
            AlbumRsbPane.StoreContents();
        }
        
        StatusTextBlock.Text = string.Empty;
        StatusTextBlock.Visibility = Visibility.Visible;

        _player.StopSole();
        
        Log.Info("SaveButton_Click(0)");

        bool ok = false;
        await Task.Run(async () =>
        {
            try
            {
                // The picture goes into the rows first, so SaveTags writes it with the tags.
                await TrackListControl.ViewModel.StorePicture();

                // The pair (-1, -1) marks the database phase; any other pair is file progress, so
                // (2, 10) shows "Saving file 2 of 10".
                await TrackListControl.ViewModel.SaveTags(((i, i1) =>
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        if (i1 == -1 && i == -1)
                        {
                            StatusTextBlock.Text = "Updating database";
                        }
                        else
                        {
                            StatusTextBlock.Text = $"Saving file {i} of {i1}";
                        }
                    });
                }));

                ok = true;
            }
            catch (Exception ex)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
                });
            }
        });
        
        StatusTextBlock.Visibility = Visibility.Collapsed;

        // On failure the error has already been shown, and the editor stays open with its controls
        // enabled again, so the user can retry the save or cancel.
        if (!ok)
        {
            Log.Info("SaveButton_Click(1)");
            InternalEnableState(false);
            SaveButton.IsEnabled = CancelButton.IsEnabled = true;
            return;
        }

        Log.Info("SaveButton_Click(2)");
        // AffectedAlbums is read after the save and sent with FilesTaggedEvent.
        var affectedAlbums = TrackListControl.ViewModel.AffectedAlbums();
        await EventAggregator.PublishAsync(new FilesTaggedEvent { AffectedAlbums = affectedAlbums });
        Log.Info("SaveButton_Click, SetFocusToListviewEvent");
        await EventAggregator.PublishAsync(new SetFocusToListviewEvent());

        // A No to "Close the Tag editor?" vetoes the window's close box, not the close after a save.
        _cancelWindowClose = false;
        CloseAction?.Invoke(true);
    }
    #region Download buttons and menus

    /// <summary>
    /// Only whether any lyrics plugins exist is kept.
    /// </summary>
    private void InitLyricsPlugins()
    {
        var pis = HeliumDownloadPluginEngine.AllLyricsPlugins;
        _hasLyricsPlugins = pis.Count > 0;
    }
    
    /// <summary>
    /// A fresh menu is built on each opening, so the script entries reflect the scripts available
    /// at that moment. The track-info entry is always added, the lyrics entry only when plugins
    /// exist, and then a separator plus one entry per lyrics script.
    /// </summary>
    private void DownloadButton_DropDownOpening(object sender, RoutedEventArgs e)
    {
        var rootMenu = new RadContextMenu
        {
            StaysOpen = false
        };

        RadMenuItem menuItem;
        menuItem = new RadMenuItem();
        menuItem.Header = TranslationHelper.GetString("DownloadTrackInfo");
        menuItem.Click += DownloadButtonBase_OnClick;
        menuItem.InputGestureText = "Ctrl+I";
        rootMenu.Items.Add(menuItem);

        if (_hasLyricsPlugins)
        {
            menuItem = new RadMenuItem();
            menuItem.Header = TranslationHelper.GetString("DownloadLyricsSelected");
            menuItem.Click += DDButtonBase_OnClick;
            menuItem.Command = TrackListControl.ViewModel.DownloadLyricsCommand;
            menuItem.InputGestureText = "Ctrl+L";
            rootMenu.Items.Add(menuItem);
        }

        var scriptsWithName = TagDownloaderEngine.GetAllScripts(ScriptType.ScriptTypeLyrics, false);
        if (scriptsWithName.Count != 0)
        {
            rootMenu.Items.Add(new RadMenuSeparatorItem());

            foreach (var script in scriptsWithName.Keys)
            {
                menuItem = new RadMenuItem();
                // The dictionary value is the display name, and the key goes to the command as its
                // parameter.
                menuItem.Header = scriptsWithName[script];
                menuItem.Tag = script;
                menuItem.Command = TrackListControl.ViewModel.DownloadLyricsViaScriptCommand;
                menuItem.CommandParameter = script;
                rootMenu.Items.Add(menuItem);
            }
        }

        DownloadButton.DropDownContent = rootMenu;
    }

    private void ShowDiffButton_Click(object sender, RoutedEventArgs e)
    {
        ShowDiffAction?.Invoke();
    }

    /// <summary>
    /// If the Diff button is visible and auto-compare is enabled,
    /// trigger the diff display.
    /// </summary>
    public void AutoCompareResults()
    {
        if (ShowDiffButton.Visibility == Visibility.Visible && HeliumGlobal.Instance.AutoCompareAfterDownload)
        {
            ShowDiffAction?.Invoke();
        }
    }
    #endregion
    
    /// <summary>
    /// Async void selection handler. While the view model is busy, a UI selection that differs from
    /// ActiveAlbumIndex is put back and nothing loads; the revert re-enters this handler, which
    /// then finds the indices equal.
    /// </summary>
    private async void GroupedAlbumsSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not RadListBox lb)
        {
            return;
        }
        
        var viewModel = TrackListControl.ViewModel;
        
        // If busy, don't allow selection changes via UI
        // The ViewModel already has the correct album selected
        if (viewModel.IsBusy)
        {
            if (lb.SelectedIndex != viewModel.ActiveAlbumIndex)
            {
                // Revert UI back to correct selection
                lb.SelectedIndex = viewModel.ActiveAlbumIndex;
            }
            return;
        }

        viewModel.SetActiveAlbum(lb.SelectedIndex);
        await InternalLoadFiles();
        // Scrolling into view is enabled only for this one call and switched off again straight
        // after.
        lb.IsScrollIntoViewEnabled = true;
        lb.ScrollIntoView(lb.SelectedItem);
        lb.IsScrollIntoViewEnabled = false;
    }

    #endregion
    
    /// <summary>
    /// The image source and binding are cleared first so the cover file is released, then the view
    /// model drops its tags (failures are logged only) and cleans up.
    /// </summary>
    public void ClearTagsFromMemory()
    {
        // Explicitly clear cover art image to release the file handle.
        AlbumImage.Source = null;
        BindingOperations.ClearBinding(AlbumImage, Image.SourceProperty);

        try
        {
            TrackListControl.ViewModel.ClearTagsFromMemory();
        }
        catch (Exception ex)
        {
            Log.Warning("Error clearing tags from memory: " + ex.Message);
        }

        // Clean up ViewModel intensive data
        TrackListControl.ViewModel.CleanupMemory();

        // Force garbage collection of temporary objects created during editing.
        GC.Collect();
        // Waiting for finalizers between the two collections lets the second one reclaim objects
        // freed by those finalizers.
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    // Filename to tag
    private void ToggleFn2tPane_Click(object sender, RoutedEventArgs e)
    {
        // Toggles the pane, and the track list is told whether it is visible.
        FilenameToTagPane.Visibility = FilenameToTagPane.Visibility == Visibility.Visible
            ? Visibility.Collapsed
            : Visibility.Visible;

        TrackListControl.FilenameToTagVisible = FilenameToTagPane.Visibility == Visibility.Visible;
        // The pane is refreshed only when it has just opened and an active row exists.
        if (TrackListControl.FilenameToTagVisible && TrackListControl.ViewModel.ActiveTagItem != null)
        {
            UpdateFilenameToTagWithSelectedFile();
        }
    }

    private void UpdateFilenameToTagWithSelectedFile()
    {
        var item = TrackListControl.ViewModel.ActiveTagItem;
        FilenameToTagEmbeddedControl.NewFileSelected(item);
    }
    
    /// <summary>
    /// The filename-to-tag template and full-path flag are stored on the active row, and tags are
    /// then recalculated from that row.
    /// </summary>
    private void UpdateTemplateForItemAction(string template, bool useFullPath, ResultSet resultSet)
    {
        var item = TrackListControl.ViewModel.ActiveTagItem;
        item.UseFullPath = useFullPath;
        item.Template = template;

        TrackListControl.ViewModel.RecalculateTagsFromActiveItem();
    }

    /// <summary>
    /// Opens the pane for the given row, which need not be the active one.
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

    private void AutoSizeColumns_OnClick(object sender, RadRoutedEventArgs e)
    {
        TrackListControl.AutoSizeColumns();
    }
}
