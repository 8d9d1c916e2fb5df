/*
 * Picks the tree-view icons for music explorer nodes. Each icon is a BitmapImage built once from a
 * relative path held in StyleHelper and kept in a static readonly field, so all tree items share
 * the same few image objects. When a RadTreeView item is prepared, AssignIcon reads the node's
 * NodeType and sets the item's DefaultImageSrc and ExpandedImageSrc. The short overload takes the
 * depth from the prepared item itself. AssignIconArtist does the same job for grouped artist
 * nodes, but it handles only Album.
 */
using System.Windows.Media.Imaging;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Telerik.Windows.Controls;
using Helium.Models;


namespace Helium.App.Classes;

public static class NodeIconManager
{
    /// <summary>
    /// Static field initializers run once, before the class is first used. Each image below is
    /// therefore created a single time, and that same instance goes to every tree item that shows
    /// it.
    /// </summary>
    private static readonly BitmapImage _albImage =
        new(new Uri(StyleHelper.MeAlbumImage, UriKind.Relative));

    private static readonly BitmapImage _artImage =
        new(new Uri(StyleHelper.MeArtistImage, UriKind.Relative));

    private static readonly BitmapImage _collImage =
        new(new Uri(StyleHelper.MeCollectionImage, UriKind.Relative));

    private static readonly BitmapImage _favImage =
        new(new Uri(StyleHelper.MeHeartImage, UriKind.Relative));

    private static readonly BitmapImage _lblImage =
        new(new Uri(StyleHelper.MeLabelsImage, UriKind.Relative));

    private static readonly BitmapImage _plsImage =
        new(new Uri(StyleHelper.MePlaylistImage, UriKind.Relative));

    private static readonly BitmapImage _ratingImage =
        new(new Uri(StyleHelper.MeStarImage, UriKind.Relative));

    private static readonly BitmapImage _genreImage =
        new(new Uri(StyleHelper.MeGenreImage, UriKind.Relative));

    private static readonly BitmapImage _yearImage =
        new(new Uri(StyleHelper.MeYearImage, UriKind.Relative));

    private static readonly BitmapImage _myComputerImage =
        new(new Uri(StyleHelper.MeMyComputerImage, UriKind.Relative));

    private static readonly BitmapImage _myComputerDriveImage =
        new(new Uri(StyleHelper.MeDriveImage, UriKind.Relative));

    /// <summary>
    /// This uses the same heart path as _favImage but is a separate object. It is assigned only for
    /// MyComputerFavourites, while _favImage serves FavouriteRoot.
    /// </summary>
    private static readonly BitmapImage _favFolderImage =
        new(new Uri(StyleHelper.MeHeartImage, UriKind.Relative));

    private static readonly BitmapImage _treeImage =
        new(new Uri(StyleHelper.MeTreeImage, UriKind.Relative));

    private static readonly BitmapImage _trackImage =
        new(new Uri(StyleHelper.MeTrackImage, UriKind.Relative));

    private static readonly BitmapImage _databaseImage =
        new(new Uri(StyleHelper.MeDatabaseImage, UriKind.Relative));

    /// <summary>
    /// _libcImage and _liboImage are always set together, the first as DefaultImageSrc and the
    /// second as ExpandedImageSrc. The pair is used for Libraries, for Library at any level other
    /// than 1, and for MyComputerFolder.
    /// </summary>
    private static readonly BitmapImage _libcImage =
        new(new Uri(StyleHelper.MeFolderImage, UriKind.Relative));

    private static readonly BitmapImage _liboImage =
        new(new Uri(StyleHelper.MeFolderOpenImage, UriKind.Relative));

    /// <summary>
    /// _fcImage and _foImage are the fallback pair that the default branch applies to any NodeType
    /// without its own case. _fcImage is the default image and _foImage is shown when the node is
    /// expanded.
    /// </summary>
    private static readonly BitmapImage _fcImage =
        new(new Uri(StyleHelper.MeDefaultImage, UriKind.Relative));

    private static readonly BitmapImage _foImage =
        new(new Uri(StyleHelper.MeDefaultOpenImage, UriKind.Relative));

    private static readonly BitmapImage _userdefImage =
        new(new Uri(StyleHelper.MeUserdefinedImage, UriKind.Relative));

    private static readonly BitmapImage _moodImage =
        new(new Uri(StyleHelper.MeMoodTempoImage, UriKind.Relative));

    private static readonly BitmapImage _titleImage =
        new(new Uri(StyleHelper.MeTitleImage, UriKind.Relative));

    private static readonly BitmapImage _plsFolderImage =
        new(new Uri(StyleHelper.MePlsFolder, UriKind.Relative));

    private static readonly BitmapImage _smpFolderImage =
        new(new Uri(StyleHelper.MeSmpFolder, UriKind.Relative));

    /// <summary>
    /// Every branch, including the default, sets both the default and expanded image, so the result
    /// depends only on NodeType and, for Library, on level.
    /// </summary>
    /// <summary>The icon of a node at the depth its tree item has.</summary>
    public static void AssignIcon(RadTreeViewItemPreparedEventArgs e, MusicExplorerNodeItem item) =>
        AssignIcon(e, item, e.PreparedItem.Level);

    /// <summary>
    /// Both image properties are always written on e.PreparedItem. Only item.NodeType decides the
    /// icon, and level matters only for Library, so a caller may pass a depth other than the item's
    /// own tree level.
    /// </summary>
    public static void AssignIcon(RadTreeViewItemPreparedEventArgs e, MusicExplorerNodeItem item, int level)
    {
        // Case labels map several NodeType values onto one image. Only Libraries, Library,
        // MyComputerFolder and the default set different default and expanded images; in every
        // other branch the icon stays the same when the node is expanded.
        switch (item.NodeType)
        {
            // Libraries shows _libcImage while collapsed and _liboImage while expanded.
            case NodeType.Libraries:
                e.PreparedItem.DefaultImageSrc = _libcImage;
                e.PreparedItem.ExpandedImageSrc = _liboImage;
                break;
            case NodeType.Library:
                // A Library at level 1 shows the drive image in both states. For example, level 1
                // sets _myComputerDriveImage twice, while level 0 or 2 falls to the
                // _libcImage/_liboImage pair.
                if (level == 1)
                {
                    e.PreparedItem.DefaultImageSrc = _myComputerDriveImage;
                    e.PreparedItem.ExpandedImageSrc = _myComputerDriveImage;
                }
                else
                {
                    e.PreparedItem.DefaultImageSrc = _libcImage;
                    e.PreparedItem.ExpandedImageSrc = _liboImage;
                }

                break;
            case NodeType.DynamicCollections:
            case NodeType.DynamicCollection:
                e.PreparedItem.DefaultImageSrc = _collImage;
                e.PreparedItem.ExpandedImageSrc = _collImage;
                break;
            // All date, year, decade and month groupings share _yearImage, including OriginalYear
            // and YearMonthProgram.
            case NodeType.Year:
            case NodeType.YearDate:
            case NodeType.YearDecade:
            case NodeType.YearHalfCentury:
            case NodeType.Decade:
            case NodeType.YearDatum:
            case NodeType.YearDatumAndMonth:
            case NodeType.DecadeDate:
            case NodeType.DecadeMonth:
            case NodeType.DateGroup:
            case NodeType.OriginalYear:
            case NodeType.DecadeDatumAndMonth:
            case NodeType.DecadeDateAndMonth:
            case NodeType.Decades:
            case NodeType.YearMonthDecade:
            case NodeType.YearCentury:
            case NodeType.YearMonthProgram:
            case NodeType.DecadeDatumMonth:
            case NodeType.DecadeDateMonth:
            case NodeType.DecadeMonthDatum:
            case NodeType.YearMonth:
                e.PreparedItem.DefaultImageSrc = _yearImage;
                e.PreparedItem.ExpandedImageSrc = _yearImage;
                break;
            case NodeType.Rating:
            case NodeType.RatingFull:
            case NodeType.RatingStars:
                e.PreparedItem.DefaultImageSrc = _ratingImage;
                e.PreparedItem.ExpandedImageSrc = _ratingImage;
                break;
            case NodeType.Label:
            case NodeType.RecordLabel:
                e.PreparedItem.DefaultImageSrc = _lblImage;
                e.PreparedItem.ExpandedImageSrc = _lblImage;
                break;
            case NodeType.Title:
            case NodeType.TitleGroup:
                e.PreparedItem.DefaultImageSrc = _titleImage;
                e.PreparedItem.ExpandedImageSrc = _titleImage;
                break;
            // This gives the same _titleImage as the branch above, so these list, collection and
            // static title nodes look the same as Title nodes.
            case NodeType.TitleDynamicList:
            case NodeType.TitleDynamicCollection:
            case NodeType.TitleStatic:
            case NodeType.Titles:
                e.PreparedItem.DefaultImageSrc = _titleImage;
                e.PreparedItem.ExpandedImageSrc = _titleImage;
                break;
            case NodeType.Genre:
            case NodeType.GenreReleaseDate:
            case NodeType.GenreRating:
                e.PreparedItem.DefaultImageSrc = _genreImage;
                e.PreparedItem.ExpandedImageSrc = _genreImage;
                break;
            case NodeType.Album:
            case NodeType.AlbumReleaseDate:
            case NodeType.AlbumRating:
            case NodeType.AlbumByArtist:
                e.PreparedItem.DefaultImageSrc = _albImage;
                e.PreparedItem.ExpandedImageSrc = _albImage;
                break;
            case NodeType.Artist:
            case NodeType.ArtistGroup:
            case NodeType.ArtistRatingGroup:
            case NodeType.ArtistGroupRating:
            // Albums maps to the artist image, unlike Album, which gets the album image.
            case NodeType.Albums:
            case NodeType.AlbumArtistGroup:
            case NodeType.ArtistYear:
                e.PreparedItem.DefaultImageSrc = _artImage;
                e.PreparedItem.ExpandedImageSrc = _artImage;
                break;
            case NodeType.FavouriteRoot:
                e.PreparedItem.DefaultImageSrc = _favImage;
                e.PreparedItem.ExpandedImageSrc = _favImage;
                break;
            case NodeType.PLSItem:
            case NodeType.SaveAsPlaylist:
                e.PreparedItem.DefaultImageSrc = _plsImage;
                e.PreparedItem.ExpandedImageSrc = _plsImage;
                break;
            case NodeType.PLSFolder:
                e.PreparedItem.DefaultImageSrc = _plsFolderImage;
                e.PreparedItem.ExpandedImageSrc = _plsFolderImage;
                break;
            // SMPItem shows the same _plsImage as PLSItem and SaveAsPlaylist.
            case NodeType.SMPItem:
                e.PreparedItem.DefaultImageSrc = _plsImage;
                e.PreparedItem.ExpandedImageSrc = _plsImage;
                break;
            case NodeType.MyComputerRoot:
                e.PreparedItem.DefaultImageSrc = _myComputerImage;
                e.PreparedItem.ExpandedImageSrc = _myComputerImage;
                break;
            // This is the same drive image that a Library at level 1 gets.
            case NodeType.MyComputerDrive:
                e.PreparedItem.DefaultImageSrc = _myComputerDriveImage;
                e.PreparedItem.ExpandedImageSrc = _myComputerDriveImage;
                break;
            case NodeType.MyComputerFavourites:
                e.PreparedItem.DefaultImageSrc = _favFolderImage;
                e.PreparedItem.ExpandedImageSrc = _favFolderImage;
                break;
            case NodeType.MyComputerFolder:
                e.PreparedItem.DefaultImageSrc = _libcImage;
                e.PreparedItem.ExpandedImageSrc = _liboImage;
                break;
            case NodeType.Groupings:
            case NodeType.GroupingItem:
                e.PreparedItem.DefaultImageSrc = _treeImage;
                e.PreparedItem.ExpandedImageSrc = _treeImage;
                break;
            // AlbumArtist takes the artist image, while AlbumAlbumArtist below takes the album
            // image.
            case NodeType.AlbumArtist:
                e.PreparedItem.DefaultImageSrc = _artImage;
                e.PreparedItem.ExpandedImageSrc = _artImage;
                break;
            case NodeType.ArtistGroupExtended:
                e.PreparedItem.DefaultImageSrc = _artImage;
                e.PreparedItem.ExpandedImageSrc = _artImage;
                break;
            case NodeType.AlbumAlbumArtist:
                e.PreparedItem.DefaultImageSrc = _albImage;
                e.PreparedItem.ExpandedImageSrc = _albImage;
                break;
            case NodeType.Filename:
            case NodeType.FilenameDynamic:
                e.PreparedItem.DefaultImageSrc = _trackImage;
                e.PreparedItem.ExpandedImageSrc = _trackImage;
                break;
            case NodeType.FilenameOnly:
                e.PreparedItem.DefaultImageSrc = _trackImage;
                e.PreparedItem.ExpandedImageSrc = _trackImage;
                break;
            case NodeType.DatabaseQueries:
                e.PreparedItem.DefaultImageSrc = _databaseImage;
                e.PreparedItem.ExpandedImageSrc = _databaseImage;
                break;
            // Every Query node shares _userdefImage, which differs from the _databaseImage of the
            // DatabaseQueries node.
            case NodeType.QueryTitle:
            case NodeType.QueryAlbum:
            case NodeType.QueryArtist:
            case NodeType.QueryGenre:
            case NodeType.QueryProgram:
            case NodeType.QueryYear:
            case NodeType.QueryDecade:
            case NodeType.QueryMood:
            case NodeType.QueryTempo:
            case NodeType.QueryRating:
                e.PreparedItem.DefaultImageSrc = _userdefImage;
                e.PreparedItem.ExpandedImageSrc = _userdefImage;
                break;
            // Program, tempo and mood nodes, grouped or not, all share _moodImage.
            case NodeType.Program:
            case NodeType.ProgramGroup:
            case NodeType.ProgramArtist:
            case NodeType.ProgramDate:
            case NodeType.ProgramTitle:
            case NodeType.ProgramAlbum:
            case NodeType.ProgramGenre:
            case NodeType.Tempo:
            case NodeType.TempoArtist:
            case NodeType.TempoTitle:
            case NodeType.TempoAlbum:
            case NodeType.TempoGenre:
            case NodeType.Mood:
            case NodeType.MoodActivity:
            case NodeType.MoodGenre:
            case NodeType.MoodArtist:
            case NodeType.MoodTitle:
            case NodeType.MoodAlbum:
            case NodeType.Moods:
            case NodeType.MoodGroup:
            case NodeType.TempoGroup:
                e.PreparedItem.DefaultImageSrc = _moodImage;
                e.PreparedItem.ExpandedImageSrc = _moodImage;
                break;
            // Any NodeType value without a case of its own lands here. It gets the
            // _fcImage/_foImage pair until a case is added for it.
            default:
                e.PreparedItem.DefaultImageSrc = _fcImage;
                e.PreparedItem.ExpandedImageSrc = _foImage;
                break;
        }
    }

    /// <summary>
    /// Only NodeType.Album is handled, with _albImage set for both states. For any other NodeType
    /// nothing is assigned, and e.PreparedItem keeps whatever images it already had.
    /// </summary>
    public static void AssignIconArtist(RadTreeViewItemPreparedEventArgs e, GroupedArtistNodeItem item)
    {
        switch (item.NodeType)
        {
            case NodeType.Album:
                e.PreparedItem.DefaultImageSrc = _albImage;
                e.PreparedItem.ExpandedImageSrc = _albImage;
                break;
        }
    }
}
