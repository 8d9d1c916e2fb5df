using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;

namespace Helium.App.Helpers;

/// <summary>
/// Start-up checks of the main window: free disk space and the user's play queue.
/// </summary>
public static class MainWindowUtils
{
    private const long LowDiskSpaceBytes = 40L * 1024 * 1024;

    /// <summary>
    /// True when the drive of the temporary folder (tag and conversion work) has less than 40 MB free.
    /// </summary>
    public static bool ShallWarnAboutDiscSpace()
    {
        var root = Directory.GetDirectoryRoot(HeliumGlobal.Instance.TempPath);
        var drive = new DriveInfo(root);
        return drive.IsReady && drive.AvailableFreeSpace < LowDiskSpaceBytes;
    }

    /// <summary>
    /// Makes sure the active user has a play queue ("Now playing") in the library, creating it on the first start,
    /// and makes it the one the play queue reads and saves (HeliumGlobal.PlayQueueId).
    /// </summary>
    public static async Task EnsureDefaultPlayQueueAsync()
    {
        var playQueueBusiness = ServiceLocator.Instance.PlayQueueBusiness;
        var playQueueId = await playQueueBusiness.GetPlayQueueIdAsync().ConfigureAwait(true);
        if (playQueueId <= 0)
        {
            playQueueBusiness.CreatePlayQueue();
            playQueueId = await playQueueBusiness.GetPlayQueueIdAsync().ConfigureAwait(true);
        }

        HeliumGlobal.Instance.PlayQueueId = playQueueId;
    }
}
