using System.Collections.Generic;
using System.Linq;
using Helium.App.Infrastructure.Bootstrapper;
using NeonScripting.Models;

namespace Helium.App.ScriptTasks;

/// <summary>
/// Commits edited script tracks: their tags are written to the files, then the library reads those files again so
/// the database and caches hold the new values.
/// </summary>
public static class CommitAllChangesTask
{
    public static async Task CommitAllChanges(IEnumerable<NeonScriptTrack> tracks)
    {
        var list = tracks.ToList();
        foreach (var track in list)
        {
            SaveTagsTask.SaveTags(track);
        }

        var updateLibrary = ServiceLocator.Instance.UpdateLibraryBusiness;
        await updateLibrary.PerformUpdateFiles(list.Select(t => t.FullFilename).ToList(),
            ServiceLocator.Instance.SupportedFileExtensions.AllAudioFilesFilterList, _ => false);
        await Helium.App.Helpers.GeneralToolHelpers.RecacheUpdatedFiles(updateLibrary);
    }
}
