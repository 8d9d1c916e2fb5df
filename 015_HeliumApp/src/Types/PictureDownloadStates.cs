/*
 * Picture download progress; Pending is zero and therefore the default.
 */
namespace Helium.App.Types;

public enum PictureDownloadStates
{
    Pending,
    Downloading,
    Downloaded,
    Nomatch
}
