/*
 * Plain data holder for one sync error: a message plus source and destination file paths.
 */
namespace Helium.App.Features.DeviceSync;

public class SyncErrorItem
{
    public string Message { get; set; }

    public string SourceFile { get; set; }

    public string DestFile { get; set; }
}
