using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Helium.App.Models.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;

namespace Helium.App.Helpers;

/// <summary>
/// The GeneralAppHelpers members the backup, restore, database-option, web-service, update-library and user-management screens call.
/// </summary>
public static partial class GeneralAppHelpers
{
    private static readonly Color[] AvatarColors =
    [
        Color.FromRgb(0xE5, 0x39, 0x35), Color.FromRgb(0xD8, 0x1B, 0x60), Color.FromRgb(0x8E, 0x24, 0xAA),
        Color.FromRgb(0x5E, 0x35, 0xB1), Color.FromRgb(0x39, 0x49, 0xAB), Color.FromRgb(0x1E, 0x88, 0xE5),
        Color.FromRgb(0x00, 0x89, 0x7B), Color.FromRgb(0x43, 0xA0, 0x47), Color.FromRgb(0xF4, 0x51, 0x1E),
        Color.FromRgb(0x6D, 0x4C, 0x41)
    ];

    /// <summary>
    /// The user settings a backup takes: the JSON settings files of the application folder (db.json among them).
    /// </summary>
    public static List<string> GetBackupFiles()
    {
        if (!Directory.Exists(TalrofenHelpers.AppRootFolder))
            return [];
        return Directory.GetFiles(TalrofenHelpers.AppRootFolder, "*.json").ToList();
    }

    /// <summary>
    /// The folder holding mysqldump/mysql: the first folder of PATH that has them, else the newest bin folder under
    /// Program Files\MySQL; empty when none is found.
    /// </summary>
    public static string GetMySqlPath() => FindToolFolder("mysqldump", "MySQL");

    /// <summary>
    /// The folder holding pg_dump/pg_restore, found like <see cref="GetMySqlPath"/> under Program Files\PostgreSQL.
    /// </summary>
    public static string GetPostgrePath() => FindToolFolder("pg_dump", "PostgreSQL");

    private static string FindToolFolder(string tool, string vendorFolder)
    {
        var names = new[] { tool + ".exe", tool };
        var pathFolders = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty)
            .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries);
        foreach (var folder in pathFolders)
        {
            if (names.Any(n => File.Exists(Path.Combine(folder, n))))
                return folder;
        }

        var vendorRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), vendorFolder);
        if (Directory.Exists(vendorRoot))
        {
            var bin = Directory.GetDirectories(vendorRoot)
                .Select(d => Path.Combine(d, "bin"))
                .Where(d => names.Any(n => File.Exists(Path.Combine(d, n))))
                .OrderByDescending(d => d)
                .FirstOrDefault();
            if (bin != null)
                return bin;
        }

        return string.Empty;
    }

    /// <summary>
    /// Opens the web service's port in the firewall, through the elevated helper (UAC).
    /// </summary>
    public static (bool failed, string error) OpenPort(int port) =>
        Helium.Business.ElevatedCommandResolver.OpenPort(port, Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log);

    /// <summary>
    /// Prepares the cast-to media server's port (URL reservation and firewall), through the elevated helper (UAC).
    /// </summary>
    public static (bool failed, string error) SetupUpnpCastTo(int port) =>
        Helium.Business.ElevatedCommandResolver.SetupUpnpCastTo(port, Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log);

    /// <summary>
    /// Adds the files to the library at once: the add-to-library window opens in direct mode with them.
    /// </summary>
    public static void GeneralAddToDbDirect(List<string> files)
    {
        // The window shows its progress on the main window's taskbar button.
        var window = new Helium.App.Dialogs.AddToDbWindow { TaskbarItemInfo = GetMainWindow.TaskbarItemInfo ??= new System.Windows.Shell.TaskbarItemInfo() };
        window.InitDirectAdd(files);
        window.ShowDialog();
    }

    /// <summary>
    /// Adds a folder at once (the music explorer's folder menu): the folder is scanned for audio files as the
    /// add-to-library window scans its folders, and those not yet in the library are added.
    /// </summary>
    public static void GeneralAddToDbDirect(string path)
    {
        var knownFiles = new Helium.Business.GeneralBusiness().GetAllFiles();
        GeneralAddToDbDirect(new Helium.Core.Utils.RecursiveScan().RecursiveScanPath(path, Helium.Abstractions.Constants.FileFilterConstants.AllAudioFilesFilterList)
            .Where(x => !knownFiles.Contains(x)).ToList());
    }

    /// <summary>
    /// The avatar background of a user: one colour of a fixed set, chosen by the name so it stays the same.
    /// </summary>
    public static SolidColorBrush GetAvatarBrush(string visualName)
    {
        var hash = 0;
        foreach (var c in visualName ?? string.Empty)
            hash = unchecked(hash * 31 + c);
        var brush = new SolidColorBrush(AvatarColors[(hash & int.MaxValue) % AvatarColors.Length]);
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// Plays an album (the album views' spotlight play and the grouped album tree's double click): its tracks, by disc
    /// and track number, become the play queue and the first one plays.
    /// </summary>
    public static void PlayAlbum(int albumId)
    {
        var tracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(albumId);
        if (tracks.Count == 0)
            return;
        var playQueue = ServiceLocator.Instance.PlayQueueBusiness;
        playQueue.EnqueueAndPlay(tracks);
        ServiceLocator.Instance.EventAggregator.Publish(new RefreshPlayqueueEvent());
        ServiceLocator.Instance.BassPlayer.PlayTrack(playQueue.ActiveTrack, true);
    }
}
