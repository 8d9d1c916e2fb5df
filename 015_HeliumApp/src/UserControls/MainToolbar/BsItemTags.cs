namespace Helium.App.UserControls.MainToolbar;

/// <summary>
/// The "browse and search" items of the main toolbar: each menu item carries its value as a
/// boxed int Tag, and the toolbar's click handler opens the selected artist, album, genre, year,
/// label or folder in the view the value names.
/// </summary>
public enum BsItemTags
{
    ArtistInMusicExplorer,
    ArtistInArtistView,
    ArtistInSearch,
    AlbumInMusicExplorer,
    AlbumInAlbumView,
    AlbumInSearch,
    GenreInMusicExplorer,
    GenreInGenreView,
    YearInMusicExplorer,
    YearInYearView,
    LabelInMusicExplorer,
    LabelInLabelView,
    FolderInMusicExplorer,
    FolderInWindowsExplorer
}
