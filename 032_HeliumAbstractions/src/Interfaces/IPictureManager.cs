using Helium.Abstractions.Interfaces.Models;

namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// Copies album and artist pictures to where the library keeps them and returns the new path
    /// (empty when the copy failed).
    /// </summary>
    public interface IPictureManager
    {
        string CopyAlbumPicture(string sourceFile, string albumPath, INeonAlbum album, bool forceCopy, bool overwrite = false);
        string CopyArtistPicture(string sourceFile, string artist);
    }
}
