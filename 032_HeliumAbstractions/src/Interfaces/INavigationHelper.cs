namespace Helium.Abstractions.Interfaces
{
    // allow web/cmd to navigate as needed
    public interface INavigationHelper
    {
        /// <summary>
        /// Lets web and command callers check an id before navigating to it.
        /// </summary>
        bool ArtistExists(int artistId);
        bool AlbumExists(int albumId);
        bool TrackExists(int trackId);
        bool LabelExists(int labelId);
    }
}
