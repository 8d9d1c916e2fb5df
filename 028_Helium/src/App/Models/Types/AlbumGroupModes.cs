/*
 * Ways to group albums; the numbers differ from AlbumViewGroupingFields, where Path is 6 rather
 * than 7.
 */
namespace Helium.App.Models.Types
{
    public enum AlbumGroupModes
    {
        None = 0,
        AddedDate = 1,
        AlbumLetter = 2,
        AlbumArtist = 3,
        Bitrate = 4,
        Genre = 5,
        Collection = 6,
        Path = 7,
        PartOfSeries = 8,
        Label = 9,
        ReleaseType = 10,
        ReleaseYear = 11,
        TotalItems = 12,
        AlbumVersion = 13,
        Rating = 14
    }
}
