/*
 * Mutable value type that carries the tag values resolved for one detail entry: genre, label,
 * artist and album fields, release year and a subtrack flag. Clear sets every string to empty,
 * HasSubtracks to false and Year to -1. Because it is a struct, Clear only affects the variable it
 * is called on and not any copy of it.
 */
namespace Helium.Dal.Core.Helpers;

public struct DetailReturnValueHolder
{
    public string AddedGenre { get; set; }
    public string AddedLabel { get; set; }
    public bool HasSubtracks { get; set; }
    public string Artist { get; set; }
    public string ArtistSortOrder { get; set; }
    public string AlbumArtist { get; set; }
    public string AlbumArtistSortOrder { get; set; }
    public string AlbumSubtitle { get; set; }
    public string Album { get; set; }
    public string AlbumVersion { get; set; }
    public int Year { get; set; }

    public void Clear()
    {
        AddedGenre          = string.Empty;
        AddedLabel          = string.Empty;
        HasSubtracks        = false;
        Artist              = string.Empty;
        ArtistSortOrder     = string.Empty;
        AlbumArtist         = string.Empty;
        AlbumArtistSortOrder = string.Empty;
        AlbumSubtitle       = string.Empty;
        Album               = string.Empty;
        AlbumVersion        = string.Empty;
        Year                = -1;
    }
}
