/*
 * Plain data for one file to sync: source and destination names, transcode and copy flags, album
 * id and temporary file names.
 */
namespace Helium.App.Features.DeviceSync;

public class SyncWorkItem
{
    public string CurrentFilename { get; set; }

    public string DestinationFilename { get; set; }

    public bool TranscodeItem { get; set; }

    public bool CopyItem { get; set; }

    public int AlbumId { get; set; }

    public string TranscodedTempFilename { get; set; }

    public string TempFilename { get; set; }
}
