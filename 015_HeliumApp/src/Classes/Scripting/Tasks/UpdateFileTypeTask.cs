/*
 * For each source/new file pair at the same index, this reads the new file's type and audio
 * properties and finds the track by its old filename. It then copies the tags across and updates
 * the stored record to the new file. Albums of updated tracks that are found in the cache are
 * collected and recached in a single call at the end. The source list sets the loop count, so a
 * shorter new-file list makes indexing throw.
 */
namespace Helium.App.Classes.Scripting.Tasks;

/// <summary>
/// Copies tags from source files to new files and writes file-type info in bulk.
/// </summary>
public static class UpdateFileTypeTask
{
    /// <summary>
    /// Copies tags from source files to new files and writes file-type info in bulk.
    /// </summary>
    public static async Task UpdateFiletypeAsync(IEnumerable<string> sourceFiles, IEnumerable<string> newFiles)
    {
        List<int> affectedAlbumIds = [];

        // Both sequences are materialized once so they can be indexed in parallel.
        List<string> srcList = sourceFiles.ToList();
        List<string> newList = newFiles.ToList();

        for (int i = 0; i < srcList.Count; i++)
        {
            string filename  = srcList[i];
            string newFilename = newList[i];

            ZalreLia.IMAudioFile tags = Helpers.AudioFileFactory.GetInstance();
            tags.LoadFile(newFilename);

            byte fileType     = (byte)tags.ActiveFileType;
            int bitRate       = tags.GetAudioProperties.Bitrate;
            int sampleRate    = tags.GetAudioProperties.SampleRate;
            bool isVbr        = tags.GetAudioProperties.IsVbr;
            long duration     = tags.GetAudioProperties.Duration;

            Business.Interfaces.ITrackViewBusiness tvb = Infrastructure.Bootstrapper.ServiceLocator.Instance.TrackViewBusiness;
            // The lookup must use the old filename and run before the record is rewritten to the
            // new filename below.
            int trackId = tvb.GetDetailIdByFilename(filename);

            Helpers.TagTranscoder.TranscodeTags(filename, newFilename);

            await tvb.UpdateFilenameAndTypeByIdAsync(
                trackId, newFilename, fileType, bitRate, sampleRate, isVbr ? 1 : 0,
                !string.IsNullOrEmpty(tags.Subtracks), duration);

            // Reading the cache after the update gives the track's current album.
            Models.Types.HeliumTrack? track = Infrastructure.Bootstrapper.ServiceLocator.Instance.TrackViewBusiness.FromCacheById(trackId);
            if (track != null)
            {
                global::Helium.Models.HeliumAlbum? album = Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(track.AlbumId);
                if (album != null)
                {
                    // One entry is added per updated track, so an album shared by several tracks
                    // appears more than once.
                    affectedAlbumIds.Add(album.AlbumId);
                }
            }
        }

        // The recache is skipped when no cached album was affected.
        if (affectedAlbumIds.Count > 0)
        {
            await Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness.RecacheAlbumsAsync(affectedAlbumIds);
        }
    }
}
