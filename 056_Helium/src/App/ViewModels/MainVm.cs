using System;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dialogs;
using Helium.App.Features.Convert;
using Helium.App.Features.DatabaseManagement;
using Helium.App.Features.DeviceSync;
using Helium.App.Features.DownloadAlbumPictures;
using Helium.App.Features.DownloadArtistPictures;
using Helium.App.Features.ManageGenreStyles;
using Helium.App.Features.NewUpdateLibrary;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Models;
using Telerik.Windows.Controls;
using Helium.Abstractions.Types;
using Helium.App.Models;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The main window's view model: the window's state (toolbar, panes, web server, player) and the actions the
    /// window hands it, so that other parts can ask the window to act.
    /// </summary>
    public partial class MainVm : ViewModelBase, IViewModel
    {
        private bool _isBusy;
        private bool _isPremium;
        private bool _isPlaying;
        private bool _rsbVisible;
        private bool _nowPlayingVisible;
        private bool _hideNavigationMenu;
        private bool _showWaveFormMenuItem;
        private bool _showContentFilter;
        private bool _showAdvancedFilters;
        private bool _isVisPluginActive;
        private bool _webServerStarted;
        private bool _appLoaded;
        private string _webServerStartedString;
        private string _startWebServiceString;
        private string _openPortString;
        private string _activeUserVisualName;
        private ToolbarDock _toolbarDock;

        /// <summary>
        /// The toolbar's and the keys' commands (those whose windows are built; the others wait with their windows).
        /// </summary>
        public MainVm()
        {
            ManageGenresCommand = new RelayCommand(_ => ManageGenresWindow.ManageGenres());
            ExitCommand = new RelayCommand(_ => GeneralAppHelpers.Shutdown());
            AddToDatabaseCommand = new RelayCommand(_ => new AddToDbWindow { TaskbarItemInfo = GeneralAppHelpers.GetMainWindow.TaskbarItemInfo ??= new System.Windows.Shell.TaskbarItemInfo() }.ShowDialog());
            UpdateLibraryCommand = new RelayCommand(_ => new NewUpdateLibraryWindow { TaskbarItemInfo = GeneralAppHelpers.GetMainWindow.TaskbarItemInfo ??= new System.Windows.Shell.TaskbarItemInfo() }.ShowDialog());
            LibraryManagementCommand = new RelayCommand(_ => ServiceLocator.Instance.ViewFactory.ShowDialogFor<Helium.App.Features.DatabaseManagement.LibraryManagementVm>());
            LibraryManagementCommand = new RelayCommand(_ => ServiceLocator.Instance.ViewFactory.ShowDialogFor<LibraryManagementVm>());
            SettingsCommand = new RelayCommand(_ => ServiceLocator.Instance.ViewFactory.ShowDialogFor<Helium.App.Features.Options.OptionsWindowViewModel>());
            ConvertCommand = new RelayCommand(async _ =>
            {
                var dlg = new ConvertToDialog { FileList = await SelectedFilesAsync() };
                // The dialog converts on OK; the new files go to the library when the user asked for it.
                if (dlg.ShowDialog() == true && dlg.AddToLibrary && dlg.NewFiles.Count > 0)
                    GeneralAppHelpers.GeneralAddToDbDirect(dlg.NewFiles);
            });
            NormalizeCommand = new RelayCommand(async _ => new NormalizationDialog { FileList = await SelectedFilesAsync() }.ShowDialog());
            FileSyncCommand = new RelayCommand(_ => DeviceSyncWindow.ShowFileSync());
            DownloadAlbumPicturesCommand = new RelayCommand(async _ =>
            {
                var dlg = new DownloadMultiplePicsWindow();
                dlg.SetData(await (ActiveView?.SelectedAlbumsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumAlbum>())));
                dlg.ShowDialog();
            });
            DownloadArtistPicturesCommand = new RelayCommand(async _ =>
            {
                var dlg = new DownloadArtistPicturesWindow();
                dlg.SetData(await (ActiveView?.SelectedArtistsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumArtist>())));
                dlg.ShowDialog();
            });
            ClearPlayQueueCommand = new RelayCommand(_ => ClearPlayQueueAction?.Invoke());
            SelectColumnsCommand = new RelayCommand(_ => ActiveView?.InvokeSelectColumns());
            ToggleMultiSelectCommand = new RelayCommand(_ => ActiveView?.ToggleMultiselect());
            BrowseInWindowsExplorerCommand = new RelayCommand(_ => GeneralAppHelpers.OpenWindowsExplorer(ActiveView?.SelectedFolder, true));

            // The views (navigation bar, keys, toolbar): the main window shows them.
            MusicExplorerCommand = new RelayCommand(_ => _ = MainWindow?.ShowMusicExplorerAsync(string.Empty));
            ReleasesViewCommand = new RelayCommand(_ => MainWindow?.ShowAlbumsView(NoFilter));
            ArtistsViewCommand = new RelayCommand(_ => MainWindow?.ShowArtistsView(NoFilter));
            LabelsViewCommand = new RelayCommand(_ => MainWindow?.ShowLabelsView());
            TracksViewCommand = new RelayCommand(_ => _ = MainWindow?.ShowTracksView(NoFilter));
            PlaylistsViewCommand = new RelayCommand(_ => MainWindow?.ShowPlaylistsView());
            GenresViewCommand = new RelayCommand(_ => _ = MainWindow?.ShowGenresView(string.Empty));
            YearsViewCommand = new RelayCommand(_ => _ = MainWindow?.ShowYearsView(0));
            StatisticsViewCommand = new RelayCommand(_ => MainWindow?.ShowStatisticsView());
            SearchResultsCommand = new RelayCommand(_ => MainWindow?.ShowSearchResultsView());
            MyComputerViewCommand = new RelayCommand(_ => MainWindow?.ShowMyComputerView(string.Empty));
            ShowPqCommand = new RelayCommand(_ => MainWindow?.ShowPlayQueueView());
            ShowQtCommand = new RelayCommand(_ => MainWindow?.ToggleQuickTagEditor());
            ToggleNowPlayingCommand = new RelayCommand(_ => MainWindow?.ToggleNowPlaying());
            ToggleNavigationPaneWidthCommand = new RelayCommand(_ => MainWindow?.ToggleNavigationPaneWidth(true));
            ToggleGraphicPositionBarCommand = new RelayCommand(_ => MainWindow?.ToggleGraphicPositionBar());
            EditArtistCommand = new RelayCommand(_ => MainWindow?.InvokeArtistEditor());
            AdvancedSearchCommand = new RelayCommand(ExecuteAdvancedSearch);

            // The tools.
            // The equalizer's settings are on the Options' player page.
            EqCommand = new RelayCommand(_ => ServiceLocator.Instance.ViewFactory.ShowDialogFor<Helium.App.Features.Options.OptionsWindowViewModel>());
            ToggleEqualizerCommand = new RelayCommand(_ =>
            {
                HeliumGlobal.Instance.EqActive = !HeliumGlobal.Instance.EqActive;
                ServiceLocator.Instance.BassPlayer.UpdateEq();
            });
            ReRipperCommand = new RelayCommand(_ => ServiceLocator.Instance.ViewFactory.ShowDialogFor<Helium.App.Features.ReRipper.ReRipperViewModel>());
            TagToFilenameCommand = new RelayCommand(async _ =>
            {
                // The rename window works on the selected files.
                var files = await SelectedFilesAsync();
                ServiceLocator.Instance.ViewFactory.Resolve<Helium.App.Features.TagToFilename.TagToFilenameTemplateListViewModel>(vm => vm.Files = files).ShowDialog();
            });
            RunScriptCommand = new RelayCommand(_ =>
            {
                var script = Helium.App.Features.Scripting.SelectScriptWindow.RunScript(out string _);
                if (!string.IsNullOrEmpty(script))
                    Helium.App.Features.Scripting.ScriptProgressWindow.ExecScript(script);
            });
            ExecuteDefaultScriptCommand = new RelayCommand(_ =>
            {
                // The default script, picked on the Options toolbar page, runs without asking (key and toolbar button).
                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.SelectedToolbarScript))
                    Helium.App.Features.Scripting.ScriptProgressWindow.ExecScript(HeliumGlobal.Instance.SelectedToolbarScript);
            });
            RunDefaultScriptCommand = ExecuteDefaultScriptCommand;
            SubtrackCommand = new RelayCommand(async _ =>
            {
                var file = ActiveView?.SelectedFile;
                if (string.IsNullOrEmpty(file))
                    return;

                var editor = new Helium.App.Features.SubtrackEditor.SubtrackEditor { ActiveFile = file };
                await editor.PopulateAsync();
                editor.ShowDialog();
            });
            NormalizeAlbumCommand = new RelayCommand(async _ =>
            {
                var albums = await (ActiveView?.SelectedAlbumsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumAlbum>()));
                var files = new IMFileList();
                foreach (var album in albums)
                    foreach (var track in await ServiceLocator.Instance.TrackViewBusiness.GetFilesFromAlbumAsync(album.AlbumId))
                        files.AddItem(track.Filename, track.Id);
                new NormalizationDialog { FileList = files }.ShowDialog();
            });
            DuplicateFinderCommand = new RelayCommand(_ =>
            {
                if (DuplicateFinderSettingsWindow.ShowDuplicateFinderSettings())
                    new Helium.App.Features.DuplicateFinder.DuplicateFinder().Show();
            });
            EditMultipleArtistInfoCommand = new RelayCommand(async _ =>
                Helium.App.Features.EditMultipleArtistInfo.EditMultipleArtistInfoWindow.EditMultipleArtistInfoSync(
                    (await (ActiveView?.SelectedArtistsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumArtist>()))).ToList()));
            SaveAlbumPicturesToTagsCommand = new RelayCommand(async _ =>
                SaveAlbumPictureToTagsWindow.SaveAlbumPictureToTagsMultiple(await (ActiveView?.SelectedAlbumsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumAlbum>()))));
            ManageCollectionVolumesCommand = new RelayCommand(async _ => await Helium.App.Features.SelectVolume.SelectVolumeWindow.ManageVolumesAsync());
            TeSelectedCommand = new RelayCommand(async _ => Helium.App.Features.TagEditor.NewTagEditorWindow.StartTagEditor(await SelectedFilesAsync()));
            RunActionCommand = new RelayCommand(_ => Helium.App.Features.ActionManager.ActionManagerWindow.InvokeActionManager());
            CheckForUpdatesCommand = new RelayCommand(async _ => await UpdateChecker.CheckForUpdates(true));
            AnalyseFilesCommand = new RelayCommand(async _ => await AnalyseFilesAsync(await SelectedFilesAsync()));
            // The CD ripper: reads the disc, downloads its tags, rips the checked tracks and adds them to the library.
            CdRipperCommand = new RelayCommand(_ => Helium.App.Features.CdRipper.CdRipperWindow.RipCd());
            ManageCollectionsCommand = new RelayCommand(_ => ManageAlbumCollectionsWindow.ManageCollections());
            MigrateFromHelium17Command = new RelayCommand(_ => MigrateFromHelium17());
            // The toolbar's three action buttons run the action-manager templates chosen in Options.
            RunDefaultAction1Command = new RelayCommand(_ => RunToolbarAction(HeliumGlobal.Instance.SelectedToolbarAction1Id));
            RunDefaultAction2Command = new RelayCommand(_ => RunToolbarAction(HeliumGlobal.Instance.SelectedToolbarAction2Id));
            RunDefaultAction3Command = new RelayCommand(_ => RunToolbarAction(HeliumGlobal.Instance.SelectedToolbarAction3Id));
            MoveFolderCommand = new RelayCommand(_ =>
            {
                var folder = ActiveView?.SelectedFolder;
                if (!string.IsNullOrEmpty(folder))
                    GeneralAppHelpers.MoveFolder(folder);
            });
            BackupCommand = new RelayCommand(async _ =>
            {
                var file = FileDialogHelper.SaveFile(string.Empty, "Backup (*.zip)|*.zip", ".zip");
                if (!string.IsNullOrEmpty(file))
                    await Helium.App.Features.Backup.BackupService.PerformBackupAsync(file, true, true, true, true,
                        HeliumGlobal.Instance.PostgrePath, mysqlPath: HeliumGlobal.Instance.MySqlToolsPath);
            });
            LogoutCommand = new RelayCommand(_ =>
            {
                // Another user logs in (the start-up's login): its ratings user and rights follow, and the window shows
                // who is logged in.
                if (LoginWindow.Login())
                {
                    HeliumGlobal.Instance.UpdateDefaultHeliumUser(ServiceLocator.Instance.UserManager.GetUserByIndex(HeliumGlobal.Instance.ActiveUserIndex));
                    MainViewHelpers.PopulateUserRights();
                    SetActiveUser();
                    ServiceLocator.Instance.EventAggregator.Publish(new Helium.App.Infrastructure.Events.AvatarChangedEvent());
                }
            });
            RestoreCommand = new RelayCommand(_ => Helium.App.Features.Restore.RestoreWizardWindow.ShowRestoreWizard());
            UserManagerCommand = new RelayCommand(_ => Helium.App.Features.UserManagement.UserManagerWindow.ShowUserManager());
            JoinFilesCommand = new RelayCommand(async _ => Helium.App.Features.Joiner.JoinerWindow.JoinFiles(await SelectedFilesAsync()));
            CopyTagsCommand = new RelayCommand(async _ => CopyTagsWindow.CopyTags(await SelectedFilesAsync()));
            CopyTracksCommand = new RelayCommand(async _ => CopyOrMoveFiles(await SelectedFilesAsync(), false));
            MoveTracksCommand = new RelayCommand(async _ => CopyOrMoveFiles(await SelectedFilesAsync(), true));
            AteSelectedCommand = new RelayCommand(async _ => Helium.App.Features.AdvancedTagEditor.AdvancedTagEditorWindow.StartAdvancedTagEditor(await SelectedFilesAsync()));
            InitToolCommands();
            InitSplitterCommand();
        }

        /// <summary>The view the main window shows (handed in through GetActiveViewFunc); its selection is what the commands act on.</summary>
        private IActiveView ActiveView => GetActiveViewFunc?.Invoke() as IActiveView;

        private CastToViewModel _castTo;

        /// <summary>Cast to (UPnP devices): the window's Cast to menu lists its devices; the options' Cast to page starts and stops its discovery.</summary>
        public CastToViewModel CastTo => _castTo ??= ServiceLocator.Instance.Resolve<CastToViewModel>();

        /// <summary>The shown view's selected files (what the file tools act on).</summary>
        public Task<IMFileList> SelectedFilesAsync() => ActiveView?.SelectedFilesAsync() ?? Task.FromResult(new IMFileList());

        /// <summary>Genres and styles of the library (toolbar Manage genres).</summary>
        public RelayCommand ManageGenresCommand { get; }

        /// <summary>Ends the program (toolbar Exit).</summary>
        public RelayCommand ExitCommand { get; }

        /// <summary>Opens the options window (toolbar Options).</summary>
        public RelayCommand SettingsCommand { get; }

        /// <summary>Adds folders to the library (toolbar, keys, album menu Add to library).</summary>
        public RelayCommand AddToDatabaseCommand { get; }

        /// <summary>Looks for new and changed files in the library's folders (toolbar, keys, album menu).</summary>
        public RelayCommand UpdateLibraryCommand { get; }

        /// <summary>Opens, creates and removes libraries (toolbar, keys, album menu).</summary>
        public RelayCommand LibraryManagementCommand { get; }

        /// <summary>Converts the selected files (toolbar, keys, album menu).</summary>
        public RelayCommand ConvertCommand { get; }

        /// <summary>Normalizes the selected files (keys).</summary>
        public RelayCommand NormalizeCommand { get; }

        /// <summary>Copies the selected files to a device or folder (toolbar).</summary>
        public RelayCommand FileSyncCommand { get; }

        /// <summary>Downloads pictures for the selected albums (toolbar, keys).</summary>
        public RelayCommand DownloadAlbumPicturesCommand { get; }

        /// <summary>Downloads pictures for the selected artists (toolbar, keys).</summary>
        public RelayCommand DownloadArtistPicturesCommand { get; }

        /// <summary>Empties the play queue (toolbar); the main window hands in the action.</summary>
        public RelayCommand ClearPlayQueueCommand { get; }

        /// <summary>Chooses the columns of the shown view (toolbar).</summary>
        public RelayCommand SelectColumnsCommand { get; }

        /// <summary>Turns multi-select of the shown view on or off (toolbar).</summary>
        public RelayCommand ToggleMultiSelectCommand { get; }

        /// <summary>Opens the shown view's selected folder in Windows Explorer (toolbar).</summary>
        public RelayCommand BrowseInWindowsExplorerCommand { get; }

        /// <summary>Shows the music explorer (keys, toolbar).</summary>
        public RelayCommand MusicExplorerCommand { get; }

        /// <summary>Shows the albums (keys, toolbar).</summary>
        public RelayCommand ReleasesViewCommand { get; }

        /// <summary>Shows the artists.</summary>
        public RelayCommand ArtistsViewCommand { get; }

        /// <summary>Shows the labels.</summary>
        public RelayCommand LabelsViewCommand { get; }

        /// <summary>Shows the tracks.</summary>
        public RelayCommand TracksViewCommand { get; }

        /// <summary>Shows the playlists.</summary>
        public RelayCommand PlaylistsViewCommand { get; }

        /// <summary>Shows the genres.</summary>
        public RelayCommand GenresViewCommand { get; }

        /// <summary>Shows the years.</summary>
        public RelayCommand YearsViewCommand { get; }

        /// <summary>Shows the statistics.</summary>
        public RelayCommand StatisticsViewCommand { get; }

        /// <summary>Shows the search results.</summary>
        public RelayCommand SearchResultsCommand { get; }

        /// <summary>Shows the folders of the computer.</summary>
        public RelayCommand MyComputerViewCommand { get; }

        /// <summary>Shows the play queue.</summary>
        public RelayCommand ShowPqCommand { get; }

        /// <summary>Shows or hides the quick tag editor of the shown view.</summary>
        public RelayCommand ShowQtCommand { get; }

        /// <summary>Shows or hides the right sidebar.</summary>
        public RelayCommand ToggleNowPlayingCommand { get; }

        /// <summary>Narrow or wide navigation bar.</summary>
        public RelayCommand ToggleNavigationPaneWidthCommand { get; }

        /// <summary>Shows or hides the waveform.</summary>
        public RelayCommand ToggleGraphicPositionBarCommand { get; }

        /// <summary>Edits the shown view's artist.</summary>
        public RelayCommand EditArtistCommand { get; }

        /// <summary>Searches the library with a query (the search box's menu).</summary>
        public RelayCommand AdvancedSearchCommand { get; }

        /// <summary>The equalizer's settings.</summary>
        public RelayCommand EqCommand { get; }

        /// <summary>Turns the equalizer on or off.</summary>
        public RelayCommand ToggleEqualizerCommand { get; }

        /// <summary>Rips a disc again to replace the library's files of it.</summary>
        public RelayCommand ReRipperCommand { get; }

        /// <summary>Renames files from their tags (the templates).</summary>
        public RelayCommand TagToFilenameCommand { get; }

        /// <summary>Runs a script the user picks.</summary>
        public RelayCommand RunScriptCommand { get; }

        /// <summary>Runs the default script (Options).</summary>
        public RelayCommand ExecuteDefaultScriptCommand { get; }

        /// <summary>Runs the default script (toolbar).</summary>
        public RelayCommand RunDefaultScriptCommand { get; }

        /// <summary>Edits the subtracks (cue points) of the selected file.</summary>
        public RelayCommand SubtrackCommand { get; }

        /// <summary>Album gain for the selected albums' files.</summary>
        public RelayCommand NormalizeAlbumCommand { get; }

        /// <summary>Finds duplicate tracks.</summary>
        public RelayCommand DuplicateFinderCommand { get; }

        /// <summary>Edits the information of the selected artists.</summary>
        public RelayCommand EditMultipleArtistInfoCommand { get; }

        /// <summary>Writes the selected albums' pictures into their files' tags.</summary>
        public RelayCommand SaveAlbumPicturesToTagsCommand { get; }

        /// <summary>Manages the collection volumes.</summary>
        public RelayCommand ManageCollectionVolumesCommand { get; }

        /// <summary>The tag editor for the selected files.</summary>
        public RelayCommand TeSelectedCommand { get; }

        /// <summary>The action manager.</summary>
        public RelayCommand RunActionCommand { get; }

        /// <summary>Looks for a newer version.</summary>
        public RelayCommand CheckForUpdatesCommand { get; }

        /// <summary>Analyses the selected files' audio (tempo, temperature, key) and stores the results.</summary>
        public RelayCommand AnalyseFilesCommand { get; }

        /// <summary>Rips a CD (not in this version).</summary>
        public RelayCommand CdRipperCommand { get; }

        /// <summary>Manages the album collections (not in this version).</summary>
        public RelayCommand ManageCollectionsCommand { get; }

        /// <summary>Takes over the settings of Helium 17 (not in this version).</summary>
        public RelayCommand MigrateFromHelium17Command { get; }

        /// <summary>Splits the selected file into tracks (MainVm.Splitter.cs).</summary>
        public RelayCommand SplitFileCommand { get; private set; }

        /// <summary>Tags the selected files from their file names (MainVm.Tools.cs).</summary>
        public RelayCommand FilenameToTagCommand { get; private set; }

        /// <summary>Finds the Discogs release ids of the selected files' albums from their tags (MainVm.Tools.cs).</summary>
        public RelayCommand CalculateDiscogsIdsForReleasesCommand { get; private set; }

        /// <summary>Runs the action-manager template chosen for toolbar action button 1 (Options).</summary>
        public RelayCommand RunDefaultAction1Command { get; }

        /// <summary>Runs the action-manager template chosen for toolbar action button 2 (Options).</summary>
        public RelayCommand RunDefaultAction2Command { get; }

        /// <summary>Runs the action-manager template chosen for toolbar action button 3 (Options).</summary>
        public RelayCommand RunDefaultAction3Command { get; }

        /// <summary>Moves the shown view's folder elsewhere (the library's tracks follow).</summary>
        public RelayCommand MoveFolderCommand { get; }

        /// <summary>Backs up the settings, the library, the pictures and the scripts into an archive.</summary>
        public RelayCommand BackupCommand { get; }

        /// <summary>Another user logs in.</summary>
        public RelayCommand LogoutCommand { get; }

        // Restore, user management, join files, copy tags, copy/move files and the advanced tag editor.
        public RelayCommand RestoreCommand { get; }
        public RelayCommand UserManagerCommand { get; }
        public RelayCommand JoinFilesCommand { get; }
        public RelayCommand CopyTagsCommand { get; }
        public RelayCommand CopyTracksCommand { get; }
        public RelayCommand MoveTracksCommand { get; }
        public RelayCommand AteSelectedCommand { get; }

        private static void RunToolbarAction(int templateId)
        {
            if (templateId <= 0)
                return;

            var business = Helium.Business.GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>(),
                ServiceLocator.Instance.Log, ServiceLocator.Instance.Resolve<Helium.Core.Utils.IFromGenerator>());
            var template = business.GetTemplateById(templateId);
            if (template == null)
                return;

            var window = new Helium.App.Features.ActionExecutor.ActionExecutorWindow();
            window.SetTemplate(template.TemplateData);
            window.ShowDialog();
        }

        partial void InitToolCommands();

        partial void InitSplitterCommand();

        /// <summary>
        /// Toolbar Copy files / Move files: the shown view's selected files go into a folder the user picks (the tracks
        /// page's copy/move to folder, for every view). A copy goes through the shell (CopyFilesDialog); a move gives the
        /// library and the play queue the new file names, as the tracks page's move does, and tells the views.
        /// </summary>
        private static void CopyOrMoveFiles(IMFileList files, bool move)
        {
            if (files.FileList.Count == 0)
                return;

            GeneralToolHelpers.SelectFolder(move ? HeliumGlobal.Instance.LastMeMoveFolder : HeliumGlobal.Instance.LastMeCopyFolder, folder =>
            {
                if (!move)
                {
                    CopyFilesDialog.CopyFiles(files, folder);
                    HeliumGlobal.Instance.LastMeCopyFolder = folder;
                    return;
                }

                var business = ServiceLocator.Instance.TrackViewBusiness;
                foreach (var file in files.FileList)
                {
                    var dest = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(file.Filename));
                    try
                    {
                        System.IO.File.Move(file.Filename, dest);
                        business.UpdateFilenameById(file.DatabaseId, dest);
                        business.UpdateFilenameInCache(file.DatabaseId, dest);
                        ServiceLocator.Instance.PlayQueueBusiness.UpdateFilename(file.Filename, dest);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Instance.Log.Error("Could not move " + file.Filename, ex);
                    }
                }
                HeliumGlobal.Instance.LastMeMoveFolder = folder;
                ServiceLocator.Instance.EventAggregator.Publish(new Helium.App.Infrastructure.Events.FilesRenamedEvent());
            });
        }

        /// <summary>
        /// Migrate from Helium 17 (the main window offers it at the first start when the older version is installed): the
        /// library the older version used (the db.json of its settings folder) is imported into the current library in
        /// the import window, and the program starts again on it, as the import of a library did.
        /// </summary>
        private static void MigrateFromHelium17()
        {
            var settingsFile = System.IO.Path.Combine(Helium17ImportHelper.Helium17AppDataPath, System.IO.Path.GetFileName(TalrofenHelpers.DatabaseSettingsFile));
            if (!System.IO.File.Exists(settingsFile))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidDatabase") + Environment.NewLine + settingsFile, "");
                return;
            }

            var connectionData = Newtonsoft.Json.JsonConvert.DeserializeObject<Helium.Models.ConnectionData>(System.IO.File.ReadAllText(settingsFile));
            if (!ServiceLocator.Instance.Resolve<Helium.Business.Interfaces.IDatabaseBusiness>().IsValidNeonDatabase(connectionData, out var errorMessage))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidNeonDatabase") + Environment.NewLine + errorMessage, "");
                return;
            }

            var window = ServiceLocator.Instance.ViewFactory.Resolve<ImportDbProgressViewModel>(vm =>
            {
                vm.ImportConnectionData = connectionData;
                vm.IsNewerHeliumDatabase = true;
            });
            if (window.ShowDialog() != true)
                return;

            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_LibraryImported"), "");
            HeliumGlobal.ClearMusicExplorerNodeData();
            System.Diagnostics.Process.Start(Environment.ProcessPath!);
            GeneralAppHelpers.Shutdown();
        }

        /// <summary>
        /// The library tracks of the files are analysed one after another; each result is stored, and the status bar
        /// shows the progress (AudioAnalysisProgressEvent).
        /// </summary>
        private static async Task AnalyseFilesAsync(IMFileList files)
        {
            var business = ServiceLocator.Instance.AudioAnalysisBusiness;
            var tracks = files.FileList.Select(f => ServiceLocator.Instance.TracksCache.GetById(f.DatabaseId)).Where(t => t != null).ToList();
            var done = 0;
            foreach (var track in tracks)
            {
                var result = await business.AnalyzeAsync(track, System.Threading.CancellationToken.None);
                if (result != null)
                    await business.SaveResultAsync(track, result);

                done++;
                ServiceLocator.Instance.EventAggregator.Publish(new Helium.App.Infrastructure.Events.AudioAnalysisProgressEvent { Completed = done, Total = tracks.Count });
            }
        }

        /// <summary>
        /// Plain flag with no change notification, so bindings will not see updates to this flag.
        /// </summary>
        public bool ChangingTrack { get; set; }

        public bool IsBusy { get => _isBusy; set { _isBusy = value; OnPropertyChanged(() => IsBusy); } }

        public bool IsPremium { get => _isPremium; set { _isPremium = value; OnPropertyChanged(() => IsPremium); } }

        public bool IsPlaying { get => _isPlaying; set { _isPlaying = value; OnPropertyChanged(() => IsPlaying); } }

        public bool RsbVisible { get => _rsbVisible; set { _rsbVisible = value; OnPropertyChanged(() => RsbVisible); } }

        public bool NowPlayingVisible { get => _nowPlayingVisible; set { _nowPlayingVisible = value; OnPropertyChanged(() => NowPlayingVisible); } }

        public bool HideNavigationMenu { get => _hideNavigationMenu; set { _hideNavigationMenu = value; OnPropertyChanged(() => HideNavigationMenu); } }

        public bool ShowWaveFormMenuItem { get => _showWaveFormMenuItem; set { _showWaveFormMenuItem = value; OnPropertyChanged(() => ShowWaveFormMenuItem); } }

        public bool ShowContentFilter { get => _showContentFilter; set { _showContentFilter = value; OnPropertyChanged(() => ShowContentFilter); } }

        public bool ShowAdvancedFilters { get => _showAdvancedFilters; set { _showAdvancedFilters = value; OnPropertyChanged(() => ShowAdvancedFilters); } }

        public bool IsVisPluginActive { get => _isVisPluginActive; set { _isVisPluginActive = value; OnPropertyChanged(() => IsVisPluginActive); } }

        public bool WebServerStarted { get => _webServerStarted; set { _webServerStarted = value; OnPropertyChanged(() => WebServerStarted); } }

        /// <summary>
        /// Set by the main window when its start-up has run to the end.
        /// </summary>
        public bool AppLoaded { get => _appLoaded; set { _appLoaded = value; OnPropertyChanged(() => AppLoaded); } }

        public string WebServerStartedString { get => _webServerStartedString; set { _webServerStartedString = value; OnPropertyChanged(() => WebServerStartedString); } }

        public string StartWebServiceString { get => _startWebServiceString; set { _startWebServiceString = value; OnPropertyChanged(() => StartWebServiceString); } }

        public string OpenPortString { get => _openPortString; set { _openPortString = value; OnPropertyChanged(() => OpenPortString); } }

        public string ActiveUserVisualName { get => _activeUserVisualName; set { _activeUserVisualName = value; OnPropertyChanged(() => ActiveUserVisualName); } }

        public ToolbarDock ToolbarDock { get => _toolbarDock; set { _toolbarDock = value; OnPropertyChanged(() => ToolbarDock); } }

        // Actions the main window hands in (it owns the controls they act on).
        public Action SyncButtonsAction { get; set; }
        public Action StartMiniPlayerAction { get; set; }
        public Action SetNavbarWidthAction { get; set; }
        public Action ToggleViewsPaneAction { get; set; }
        public Action ShowMainMenuAction { get; set; }
        public Action ClearPlayQueueAction { get; set; }
        public Action ForceUpdatePlayerImageAction { get; set; }
        public Func<object> GetActiveViewFunc { get; set; }

        private object _results;

        /// <summary>The search box's results (tracks, albums, artists), shown in its popup.</summary>
        public object Results { get => _results; set { _results = value; OnPropertyChanged(() => Results); } }

        private static IMainWindow MainWindow => GeneralAppHelpers.GetMainWindow;

        private static NavFilterArguments NoFilter => new NavFilterArguments { FilterTypes = NavFilterTypes.None };

        /// <summary>The advanced search: the search results view with its query page.</summary>
        public static void ExecuteAdvancedSearch(object parameter)
        {
            MainWindow?.ShowAdvancedSearchResult(parameter as string ?? string.Empty);
        }

        /// <summary>Play or pause (the media key): the main player acts on it.</summary>
        public void PlayExecute(object parameter)
        {
            ServiceLocator.Instance.EventAggregator.Publish(new Helium.App.Infrastructure.Events.PlayPauseMainPlayerEvent());
        }

        /// <summary>The logged-in user's name on the window (after the login).</summary>
        public void SetActiveUser()
        {
            ActiveUserVisualName = HeliumGlobal.Instance.ActiveUserVisualName;
        }

        /// <summary>The play queues as they were saved, read at start-up before the last view is shown.</summary>
        public async Task InitPlayQueueAsync()
        {
            await ServiceLocator.Instance.PlayQueueBusiness.ReadPlayQueueFromDatabaseAsync();
            ServiceLocator.Instance.EventAggregator.Publish(new Helium.App.Infrastructure.Events.RefreshPlayqueueEvent());
        }

        public void SetState<T>(Action<T> action) where T : class, IViewModel
        {
            action(this as T);
        }
    }
}
