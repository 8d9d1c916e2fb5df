using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using SixLabors.ImageSharp.Processing;
using Helium.App.Models.Helpers;
using Helium.Models;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Commands;
using ZalreLia.Abstractions.Types;
using Application = System.Windows.Application;
using File = System.IO.File;
using WindowState = Helium.App.Models.Types.WindowState;

namespace Helium.App.Helpers;

public static partial class GeneralAppHelpers
{
    /// <summary>
    /// Runs the action synchronously and blocks a background caller until it is done. When there is
    /// no application, or the dispatcher is shutting down, the action is dropped without notice.
    /// </summary>
    public static void InvokeOnUiThread(Action action)
    {
        var app = Application.Current;
        if (app is null)
            return;

        var dispatcher = app.Dispatcher;
        if (dispatcher is null || dispatcher.HasShutdownStarted)
            return;

        if (dispatcher.CheckAccess())
            action();
        else
            dispatcher.Invoke(action);
    }

    /// <summary>
    /// Any offset of 0 or less, including the default -1, plays from 0.
    /// </summary>
    public static void PlayFileInMainPlayer(string filename, int ofs = -1)
    {
        ServiceLocator.Instance!.BassPlayer.PlayFileByFilename(filename, ofs > 0 ? ofs : 0);
    }

    public static void PauseFileInMainPlayer()
    {
        ServiceLocator.Instance!.BassPlayer.PauseSole(false);
    }

    public static void StopFileInMainPlayer()
    {
        ServiceLocator.Instance!.BassPlayer.StopSole();
    }

    /// <summary>
    /// Values are corrected in the stored entry itself: height below 64 becomes 300, Left beyond
    /// the primary screen becomes 0, and width wider than it becomes 800. The bounds are applied
    /// only when all four are positive, so a Left just reset to 0 centres the window on its parent.
    /// </summary>
    public static void RestoreWindowState(Telerik.Windows.Controls.RadWindow window, string className = "")
    {
        var curClassName = string.IsNullOrEmpty(className) ? window.GetType().Name : className;
        var windowState = HeliumGlobal.Instance.WindowStates.TryGetValue(curClassName, out var value)
            ? value
            : null;

        var screenWidth = SystemParameters.PrimaryScreenWidth;
        if (windowState is not null)
        {
            if (windowState.Height < 64)
                windowState.Height = 300;

            if (windowState.Left > screenWidth)
                windowState.Left = 0;

            if (windowState.Width > screenWidth)
                windowState.Width = 800;

            if (windowState.Width > 0 && windowState.Height > 0 && windowState.Left > 0 && windowState.Top > 0)
            {
                window.Left = windowState.Left;
                window.Top = windowState.Top;
                window.Width = windowState.Width;
                window.Height = windowState.Height;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            if (windowState.CurrentState == WindowState.Maximized)
                window.WindowState = System.Windows.WindowState.Maximized;
        }
        else
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }

    /// <summary>
    /// While maximized only the state is stored, and the last normal bounds are kept. A first save
    /// while maximized stores the bounds of a new WindowState.
    /// </summary>
    public static void SaveWindowState(Telerik.Windows.Controls.RadWindow window, string className = "")
    {
        var curClassName = string.IsNullOrEmpty(className) ? window.GetType().Name : className;
        var windowState = HeliumGlobal.Instance.WindowStates.TryGetValue(curClassName, out var value) ? value : null;

        if (windowState is null)
            windowState = new();

        if (window.WindowState == System.Windows.WindowState.Maximized)
        {
            windowState.CurrentState = WindowState.Maximized;
        }
        else
        {
            windowState.Width = window.Width;
            windowState.Height = window.Height;
            windowState.Left = window.Left;
            windowState.Top = window.Top;
            windowState.CurrentState = WindowState.Normal;
        }

        HeliumGlobal.Instance.WindowStates[curClassName] = windowState;
    }

    /// <summary>
    /// Start failures are swallowed.
    /// </summary>
    public static void OpenUrl(string url)
    {
        try
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch
        {
        }
    }

    /// <summary>
    /// duration is in seconds, and negatives count as 0. Without hours, 3725 gives "62:05"; with
    /// hours it gives "01:02:05".
    /// </summary>
    public static string FormatTime(long duration, bool includeHour = false)
    {
        if (duration < 0)
            duration = 0;

        if (includeHour)
        {
            var hours = duration / 3600;
            duration -= hours * 3600;
            var minutes = duration / 60;
            duration -= minutes * 60;

            return $"{hours:00}:{minutes:00}:{duration:00}";
        }

        var mins = duration / 60;
        duration -= mins * 60;

        return $"{mins:00}:{duration:00}";
    }

    /// <summary>
    /// Does nothing when the path is missing. Quotes keep paths with spaces as one argument. Start
    /// failures reach the caller.
    /// </summary>
    public static void OpenWindowsExplorer(string path, bool isFolder)
    {
        if (isFolder)
        {
            if (!Directory.Exists(path))
                return;
        }
        else
        {
            if (!File.Exists(path))
                return;
        }

        Process.Start(new ProcessStartInfo
        {
            FileName = "explorer.exe",
            Arguments = "\"" + path + "\""
        });
    }

    /// <summary>
    /// Does nothing for missing files, and start failures are swallowed.
    /// </summary>
    public static void OpenDefaultApp(string path)
    {
        try
        {
            if (File.Exists(path))
                Process.Start(new ProcessStartInfo(path)
                {
                    UseShellExecute = true
                });
        }
        catch
        {
        }
    }

    public static class AudioFileFactory
    {
        public static ZalreLia.IMAudioFile GetInstance(bool fastDecoding = false)
        {
            return Helium.App.Helpers.AudioFileFactory.GetInstance(fastDecoding);
        }
    }

    /// <summary>
    /// The view shown in the main window's content area; the same value as GlobalViewStates.ActiveViewType, which
    /// the error reports read.
    /// </summary>
    public static ViewTypes ActiveViewType
    {
        get => GlobalViewStates.ActiveViewType;
        set => GlobalViewStates.ActiveViewType = value;
    }

    /// <summary>
    /// The grid column last worked on, attached to error reports.
    /// </summary>
    public static string ActiveColumn { get; set; }

    /// <summary>
    /// The UI thread's dispatcher.
    /// </summary>
    public static Dispatcher CurrentDispatcher => Application.Current.Dispatcher;

    /// <summary>
    /// The product number the licence is checked for.
    /// </summary>
    public static int ActiveProgramVersion => ImLicenseManager.LicenseEngine.PRODUCT_HELIUM_15;

    /// <summary>
    /// Set by the start-up's licence step (License.Init); premium-only paths read it.
    /// </summary>
    public static bool IsPremiumVersion { get; set; }

    /// <summary>
    /// The gate of the premium features: true on a premium version; on a free one the upgrade window is shown and
    /// the feature does not start.
    /// </summary>
    public static bool ShowUpgradeVersionDialog
    {
        get
        {
            if (IsPremiumVersion)
                return true;

            Helium.App.Features.PremiumVersionWindow.UpgradeVersionWindow.ShowUpgradeVersionDialog();
            return false;
        }
    }

    /// <summary>
    /// The program's main window (the ViewFactory shows it for MainVm; it is the application's MainWindow).
    /// </summary>
    public static MainWindow GetMainWindow => Application.Current.MainWindow as MainWindow;

    /// <summary>
    /// Whether the active user's permissions allow the tool; when they don't and showMessage is set, the user is told.
    /// </summary>
    public static bool CanStartTool(AccessToolTypes toolType, bool showMessage = true)
    {
        if (HeliumGlobal.Instance.CanUserExecTool(toolType))
        {
            return true;
        }

        if (showMessage)
        {
            Helium.App.Dialogs.MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Permissions"));
        }

        return false;
    }

    /// <summary>
    /// Ends the program (after a library change that needs a new start).
    /// </summary>
    public static void Shutdown()
    {
        Application.Current.Shutdown();
    }

    /// <summary>
    /// Deletes the log files of earlier runs from the logs folder; the file this run writes to is kept.
    /// </summary>
    public static void ClearLogs()
    {
        string logsFolder = Path.Combine(Helium.App.Models.Helpers.TalrofenHelpers.AppRootFolder, "logs");
        if (!Directory.Exists(logsFolder))
        {
            return;
        }

        string activeLog = Path.Combine(logsFolder, HeliumGlobal.Instance.LogFilename ?? string.Empty);
        foreach (string file in Directory.GetFiles(logsFolder))
        {
            if (string.Equals(file, activeLog, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            try
            {
                File.Delete(file);
            }
            catch (IOException)
            {
                // In use by another process: left for the next start.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }

    /// <summary>
    /// The Helium Streamer's library settings (its config.json), when the Streamer is installed on this machine.
    /// StreamerDbExists tells whether that library can be used: its SQLite file exists, or it is a server database.
    /// </summary>
    public static (bool StreamerDbExists, Helium.Dal.Core.Abstractions.Interfaces.IConnectionData StreamerConnectionData) GetStreamerConnectionData()
    {
        string configFile = Path.Combine(Helium.Api.Utils.Helpers.FileSystemHelper.GetAppDataFolder(), "config.json");
        if (!File.Exists(configFile))
        {
            return (false, null);
        }

        var configuration = new Helium.Api.Configuration.StreamerConfiguration(configFile);
        bool exists = configuration.DatabaseType != Helium.Abstractions.Types.DatabaseTypes.SQLite || File.Exists(configuration.Filename);
        return (exists, configuration);
    }

    /// <summary>
    /// The first element below parent in the visual tree that is a T named childName (any T when childName is
    /// empty); null when there is none.
    /// </summary>
    public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
    {
        if (parent == null)
        {
            return null;
        }

        int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < count; i++)
        {
            DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
            if (child is T typed && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
            {
                return typed;
            }

            T found = FindChild<T>(child, childName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Writes the message to the log when extended logging is on (Options, General).
    /// </summary>
    public static void LogIfActive(string message)
    {
        if (HeliumGlobal.Instance.ExtendedLogging)
            ServiceLocator.Instance.Log.Info(message);
    }

    /// <summary>
    /// Starts (true) or stops (false) a page's busy animation, the storyboard it took from its resources.
    /// </summary>
    public static void SetAnimationState(bool active, System.Windows.Media.Animation.Storyboard storyboard)
    {
        if (storyboard == null)
        {
            return;
        }

        if (active)
        {
            storyboard.Begin();
        }
        else
        {
            storyboard.Stop();
        }
    }

    /// <summary>
    /// Makes a playlist entry absolute: a fully qualified path stays as it is, any other is joined
    /// to <paramref name="basePath"/> (or the current folder when there is none).
    /// </summary>
    public static string GetAbsolutePath(string path, string? basePath)
    {
        if (string.IsNullOrEmpty(path) || System.IO.Path.IsPathFullyQualified(path))
            return path;
        return System.IO.Path.GetFullPath(path, basePath ?? System.Environment.CurrentDirectory);
    }

    /// <summary>
    /// Writes the picture at <paramref name="source"/> to <paramref name="destination"/> at the
    /// given size (within it when <paramref name="keepAspect"/>); the format follows the extension.
    /// </summary>
    public static void ResizeImage(string source, string destination, int width, int height, bool keepAspect)
    {
        using var image = SixLabors.ImageSharp.Image.Load(source);
        image.Mutate(x => x.Resize(new SixLabors.ImageSharp.Processing.ResizeOptions
        {
            Size = new SixLabors.ImageSharp.Size(width, height),
            Mode = keepAspect ? SixLabors.ImageSharp.Processing.ResizeMode.Max : SixLabors.ImageSharp.Processing.ResizeMode.Stretch
        }));
        SixLabors.ImageSharp.ImageExtensions.Save(image, destination);
    }

    /// <summary>
    /// Puts the album picture as front cover into the cached tags of each track (replacing one only
    /// when <paramref name="overwrite"/>) and returns the changed files for the database update.
    /// </summary>
    public static IMFileList InternalSaveAlbumPictureToTags(List<HeliumTrack> tracks, Helium.Abstractions.Interfaces.Models.INeonAlbum album, bool overwrite)
    {
        return SavePictureToTags(tracks, ((Helium.Models.HeliumAlbum)album).AlbumPicturePath, ImPictureTypes.CoverArtFront,
            album.AlbumNameWithArtist, overwrite);
    }

    public static List<ColumnItem> GetColumns(Telerik.Windows.Controls.RadGridView grid, bool useTagForName = false) =>
        ColumnHelpers.GetColumns(grid, useTagForName);

    public static void SetColumns(List<ColumnItem> cols, Telerik.Windows.Controls.RadGridView grid, bool setWidth = true) =>
        ColumnHelpers.SetColumns(cols, grid, setWidth);

    /// <summary>
    /// Saves the album picture to the tags of the album's tracks and updates the database from them.
    /// </summary>
    public static async Task SaveAlbumPicturesToTags(HeliumAlbum album, bool overwrite)
    {
        if (album == null || string.IsNullOrEmpty(album.AlbumPicturePath) || !File.Exists(album.AlbumPicturePath))
            return;
        var tracks = ServiceLocator.Instance!.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
        if (tracks == null || tracks.Count == 0)
            return;
        await GeneralToolHelpers.UpdateTagsInDatabase(InternalSaveAlbumPictureToTags(tracks, album, overwrite));
    }

    /// <summary>
    /// Saves the artist picture (picture type Artist) to the tags of all tracks of the artist and updates the database.
    /// </summary>
    public static async Task SaveArtistPicturesToTags(HeliumArtist artist, bool overwrite)
    {
        if (artist == null || string.IsNullOrEmpty(artist.ArtistPicturePath) || !File.Exists(artist.ArtistPicturePath))
            return;
        var tracks = await ServiceLocator.Instance!.TrackViewBusiness.GetTracksFromArtistAsync(artist.ArtistId);
        if (tracks == null || tracks.Count == 0)
            return;
        await GeneralToolHelpers.UpdateTagsInDatabase(SavePictureToTags(tracks, artist.ArtistPicturePath, ImPictureTypes.Artist,
            artist.ArtistName, overwrite));
    }

    private static IMFileList SavePictureToTags(List<HeliumTrack> tracks, string picturePath, ImPictureTypes pictureType,
        string description, bool overwrite)
    {
        var imFileList = new IMFileList();
        var imAudioFile = AudioFileFactory.GetInstance();
        foreach (var track in tracks)
        {
            if (string.IsNullOrEmpty(track?.FullFilename) || !File.Exists(track.FullFilename))
                continue;
            try
            {
                track.IgnoreChanges = false;
                imAudioFile.LoadFile(track.FullFilename);
                imAudioFile.CopyActiveTagTypeToId3V2();
                var pictures = imAudioFile.Pictures;
                var frontCover = pictures.FirstOrDefault(x => x.PictureType == pictureType);
                if (frontCover != null && !overwrite)
                {
                    track.IgnoreChanges = true;
                    continue;
                }

                if (frontCover == null)
                {
                    frontCover = new ImPictureFrame();
                    pictures.Add(frontCover);
                }
                frontCover.LoadFromFile(picturePath, pictureType, description);
                imAudioFile.SetPictures(pictures);
                imFileList.AddItem(track.FullFilename, track.DetailId, true);
                var imFileItem = imFileList.FileList[^1];
                imFileItem.IsChanged = true;
                imAudioFile.SaveId3V2CacheAsFile(imFileItem.TempFilename, true);
                if (imAudioFile.Id3V1Tag.Exists)
                {
                    imAudioFile.CopyToId3V1();
                    imAudioFile.SaveId3V1CacheAsFile(imFileItem.TempFilenameId3v1, true);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance!.Log.Error("SavePictureToTags: " + ex.Message + ". File: " + track.FullFilename);
            }
        }
        return imFileList;
    }

    /// <summary>
    /// The command the view registered for key, or null when it has none (the menu handlers then do nothing).
    /// </summary>
    private static RelayCommand? CommandFromDict<TKey>(TKey key, Dictionary<TKey, RelayCommand>? commands) where TKey : notnull =>
        commands != null && commands.TryGetValue(key, out var command) ? command : null;

    /// <summary>
    /// The album's Discogs release id, read from the external ids of its tracks: the first track's only, or with
    /// searchAllTracks the first track that holds one. Empty when there is none.
    /// </summary>
    public static Task<string> GetDiscogsReleaseId(int albumId, bool searchAllTracks = true) =>
        Task.Run(() => DiscogsReleaseIdOfAlbum(albumId, searchAllTracks));

    /// <summary>
    /// The Discogs release id of every album in the album cache that has one (album id -> release id).
    /// </summary>
    public static Task<Dictionary<int, string>> GetDiscogsReleaseIdsBulkAsync() =>
        Task.Run(() =>
        {
            var result = new Dictionary<int, string>();
            foreach (var albumId in ServiceLocator.Instance!.AlbumCache.Data.Keys)
            {
                var releaseId = DiscogsReleaseIdOfAlbum(albumId, true);
                if (!string.IsNullOrEmpty(releaseId))
                    result[albumId] = releaseId;
            }
            return result;
        });

    private static string DiscogsReleaseIdOfAlbum(int albumId, bool searchAllTracks)
    {
        var tracks = ServiceLocator.Instance!.AlbumViewBusiness.GetTracksForAlbum(albumId);
        if (tracks == null)
            return string.Empty;
        foreach (var track in searchAllTracks ? tracks : tracks.Take(1))
        {
            if (ServiceLocator.Instance.TrackViewBusiness.ExternalIdsForTrack(track.DetailId)
                    .TryGetValue(BrateRix.Abstractions.Entities.Enums.PluginExternalIds.DiscogsReleaseId, out var releaseId) && !string.IsNullOrEmpty(releaseId))
                return releaseId;
        }
        return string.Empty;
    }

    /// <summary>
    /// The Discogs artist id stored with the artist, or empty.
    /// </summary>
    public static Task<string> GetDiscogsArtistId(int artistId) =>
        Task.Run(() => ServiceLocator.Instance!.ArtistCache.GetById(artistId)?.DiscogsArtistId ?? string.Empty);

    // The services the album-menu and browse helpers of the 015 partials use by name.
    private static Helium.App.Dal.Interfaces.IHeliumAlbumCache HeliumAlbumCache => ServiceLocator.Instance!.AlbumCache;
    private static Helium.Business.Interfaces.IAlbumViewBusiness AlbumViewBusiness => ServiceLocator.Instance!.AlbumViewBusiness;
    private static Helium.Business.Interfaces.ITrackViewBusiness TrackViewBusiness => ServiceLocator.Instance!.TrackViewBusiness;
    private static Helium.Business.Interfaces.IArtistViewBusiness ArtistViewBusiness => ServiceLocator.Instance!.ArtistViewBusiness;
    private static Helium.Business.Interfaces.ILabelViewBusiness LabelViewBusiness => ServiceLocator.Instance!.LabelViewBusiness;
    private static Helium.App.Classes.IEventAggregator EventAggregator => ServiceLocator.Instance!.EventAggregator;
    private static Helium.Abstractions.Interfaces.IImLog Log => ServiceLocator.Instance!.Log;

    // The markers of an external application's parameters (the Wait, Refresh, Files, Full filename, Filename and
    // Directory entries of ExtAppsMenuHelper's argument menu).
    private const string APP_CMD_WAIT = "%wait%";
    private const string APP_CMD_REFRESH = "%refresh%";
    private const string APP_CMD_FILES = "%files%";
    private const string APP_CMD_FILENAME_FULL = "%fullfilename%";
    private const string APP_CMD_FILENAME = "%filename%";
    private const string APP_CMD_DIRECTORY = "%directory%";

    /// <summary>
    /// Starts an external application with its arguments; with waitForExit it returns when the application has ended,
    /// so the tags it wrote can be read back.
    /// </summary>
    private static void InternalStartProcess(string target, string arguments, bool waitForExit)
    {
        using var process = Process.Start(new ProcessStartInfo(target, arguments) { UseShellExecute = true });
        if (waitForExit)
            process?.WaitForExit();
    }

    /// <summary>
    /// Adds the album's tracks to the default playlist (Options: DefaultPlaylistId); nothing when none is set.
    /// </summary>
    private static async Task AddAlbumToDefaultPlaylistAsync(int albumId)
    {
        var playlistId = HeliumGlobal.Instance.DefaultPlaylistId;
        var tracks = AlbumViewBusiness.GetTracksForAlbum(albumId);
        if (playlistId <= 0 || tracks == null || tracks.Count == 0)
            return;
        await ServiceLocator.Instance!.PlaylistBusiness.AddTracksToPlaylistAsync(playlistId, tracks);
    }
}
