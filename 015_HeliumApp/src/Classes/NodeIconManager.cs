/*
 * Maps music-explorer tree nodes to the icon pair a Telerik RadTreeView item shows when collapsed
 * and when expanded. Each icon is a BitmapImage built once from a relative resource path supplied
 * by StyleHelper and kept in a static readonly field. Every tree item of the same kind is
 * therefore handed the same image instance rather than a fresh load. AssignIcon chooses by the
 * node's NodeType, using the tree level only in the Root case, and writes both DefaultImageSrc and
 * ExpandedImageSrc on the prepared item. AssignIconArtist handles grouped artist nodes and only
 * acts on the album-overview case, leaving every other node's images as they were.
 */
using System;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;

namespace Helium.App.Classes;

/// <summary>
/// Keeps no state besides the shared images, which are created during type initialization, before
/// the first call reads them.
/// </summary>
public static class NodeIconManager
{
    /// <summary>
    /// Each path is turned into a relative URI. An image is shared by reference between every item
    /// it is assigned to, so a change made to one of these objects shows on every such item.
    /// </summary>
    private static readonly BitmapImage _albImage = new BitmapImage(new Uri(StyleHelper.MeAlbumImage, UriKind.Relative));
    private static readonly BitmapImage _artImage = new BitmapImage(new Uri(StyleHelper.MeArtistImage, UriKind.Relative));
    private static readonly BitmapImage _collImage = new BitmapImage(new Uri(StyleHelper.MeCollectionImage, UriKind.Relative));
    /// <summary>
    /// Loads the same heart image path as _favFolderImage below, but as a separate instance;
    /// Favorites nodes get this one and FavoriteFolder nodes the other.
    /// </summary>
    private static readonly BitmapImage _favImage = new BitmapImage(new Uri(StyleHelper.MeHeartImage, UriKind.Relative));
    private static readonly BitmapImage _lblImage = new BitmapImage(new Uri(StyleHelper.MeLabelsImage, UriKind.Relative));
    private static readonly BitmapImage _plsImage = new BitmapImage(new Uri(StyleHelper.MePlaylistImage, UriKind.Relative));
    private static readonly BitmapImage _ratingImage = new BitmapImage(new Uri(StyleHelper.MeStarImage, UriKind.Relative));
    private static readonly BitmapImage _genreImage = new BitmapImage(new Uri(StyleHelper.MeGenreImage, UriKind.Relative));
    private static readonly BitmapImage _yearImage = new BitmapImage(new Uri(StyleHelper.MeYearImage, UriKind.Relative));
    private static readonly BitmapImage _myComputerImage = new BitmapImage(new Uri(StyleHelper.MeMyComputerImage, UriKind.Relative));
    private static readonly BitmapImage _myComputerDriveImage = new BitmapImage(new Uri(StyleHelper.MeDriveImage, UriKind.Relative));
    private static readonly BitmapImage _favFolderImage = new BitmapImage(new Uri(StyleHelper.MeHeartImage, UriKind.Relative));
    private static readonly BitmapImage _treeImage = new BitmapImage(new Uri(StyleHelper.MeTreeImage, UriKind.Relative));
    private static readonly BitmapImage _trackImage = new BitmapImage(new Uri(StyleHelper.MeTrackImage, UriKind.Relative));
    private static readonly BitmapImage _databaseImage = new BitmapImage(new Uri(StyleHelper.MeDatabaseImage, UriKind.Relative));
    /// <summary>
    /// This closed/open folder pair and the default pair below are the only icons whose collapsed
    /// and expanded images differ. It is used for ContainsAll, DirectoryExplorer and Root nodes not
    /// at level 1.
    /// </summary>
    private static readonly BitmapImage _libcImage = new BitmapImage(new Uri(StyleHelper.MeFolderImage, UriKind.Relative));
    private static readonly BitmapImage _liboImage = new BitmapImage(new Uri(StyleHelper.MeFolderOpenImage, UriKind.Relative));
    /// <summary>
    /// Default closed/open pair, used for any NodeType the switch does not list.
    /// </summary>
    private static readonly BitmapImage _fcImage = new BitmapImage(new Uri(StyleHelper.MeDefaultImage, UriKind.Relative));
    private static readonly BitmapImage _foImage = new BitmapImage(new Uri(StyleHelper.MeDefaultOpenImage, UriKind.Relative));
    private static readonly BitmapImage _userdefImage = new BitmapImage(new Uri(StyleHelper.MeUserdefinedImage, UriKind.Relative));
    private static readonly BitmapImage _moodImage = new BitmapImage(new Uri(StyleHelper.MeMoodTempoImage, UriKind.Relative));
    private static readonly BitmapImage _titleImage = new BitmapImage(new Uri(StyleHelper.MeTitleImage, UriKind.Relative));
    private static readonly BitmapImage _plsFolderImage = new BitmapImage(new Uri(StyleHelper.MePlsFolder, UriKind.Relative));
    private static readonly BitmapImage _smpFolderImage = new BitmapImage(new Uri(StyleHelper.MeSmpFolder, UriKind.Relative));

    /// <summary>
    /// Sets both image properties on e.PreparedItem for every NodeType, because unlisted values
    /// fall to the default pair, so earlier images on the item are always overwritten. item must
    /// not be null, since its NodeType is read first; level is consulted only for Root nodes.
    /// </summary>
    public static void AssignIcon(RadTreeViewItemPreparedEventArgs e, MusicExplorerNodeItem item, int level)
    {
        switch (item.NodeType)
        {
            // ContainsAll nodes look like ordinary folders, showing the closed image when
            // collapsed and the open image when expanded.
            case NodeType.ContainsAll:
                e.PreparedItem.DefaultImageSrc = _libcImage;
                e.PreparedItem.ExpandedImageSrc = _liboImage;
                break;
            case NodeType.Root:
                // A Root node at level 1 is drawn as a drive in both states; a Root at any other
                // level, for example level 2, gets the folder closed/open pair.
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
            case NodeType.Collection:
            case NodeType.AllCollections:
                e.PreparedItem.DefaultImageSrc = _collImage;
                e.PreparedItem.ExpandedImageSrc = _collImage;
                break;
            // Date-like groupings and many user-defined value groupings share the year image,
            // including the user-defined equals, exists, week, contains and decade kinds and the
            // remix and release year/decade kinds.
            case NodeType.Year:
            case NodeType.YearCollection:
            case NodeType.UserDefinedContainsFinalValue:
            case NodeType.DateYearFuzzy:
            case NodeType.DateYearFuzzyCollection:
            case NodeType.DecadeCollection:
            case NodeType.UserdefinedDecade:
            case NodeType.UserdefinedBetweenFinalAndInitial:
            case NodeType.UserdefinedEquals:
            case NodeType.UserdefinedEqualsCollection:
            case NodeType.UserdefinedExists:
            case NodeType.UserdefinedExistsCollection:
            case NodeType.UserdefinedWeek:
            case NodeType.UserdefinedWeekCollection:
            case NodeType.UserDefinedContainsCollection:
            case NodeType.RemixDecade:
            case NodeType.RemixDecadeCollection:
            case NodeType.RemixYear:
            case NodeType.RemixYearCollection:
            case NodeType.ReleaseDecade:
            case NodeType.ReleaseDecadeCollection:
                e.PreparedItem.DefaultImageSrc = _yearImage;
                e.PreparedItem.ExpandedImageSrc = _yearImage;
                break;
            case NodeType.RatingOverview:
            case NodeType.RatingItem:
            case NodeType.RatingCollection:
                e.PreparedItem.DefaultImageSrc = _ratingImage;
                e.PreparedItem.ExpandedImageSrc = _ratingImage;
                break;
            // Artist-per-title and title-per-artist nodes use the labels image, not the artist or
            // title image.
            case NodeType.ArtistPerTitle:
            case NodeType.TitlePerArtist:
                e.PreparedItem.DefaultImageSrc = _lblImage;
                e.PreparedItem.ExpandedImageSrc = _lblImage;
                break;
            case NodeType.TitleCollection:
            case NodeType.TitleOverviewCollection:
                e.PreparedItem.DefaultImageSrc = _titleImage;
                e.PreparedItem.ExpandedImageSrc = _titleImage;
                break;
            // These title nodes get the same title image as the case above. Because they form a
            // separate case, either group's icon can be changed without affecting the other.
            case NodeType.TitleStartCollection:
            case NodeType.TitleStartField:
            case NodeType.TitleStartCollectionCollection:
            case NodeType.TitleCountField:
                e.PreparedItem.DefaultImageSrc = _titleImage;
                e.PreparedItem.ExpandedImageSrc = _titleImage;
                break;
            case NodeType.GenreCollection:
            case NodeType.GenreOverview:
            case NodeType.GenreItem:
                e.PreparedItem.DefaultImageSrc = _genreImage;
                e.PreparedItem.ExpandedImageSrc = _genreImage;
                break;
            // ReleaseCount is grouped with the album kinds and shows the album image.
            case NodeType.AlbumStartCollection:
            case NodeType.AlbumOverview:
            case NodeType.AlbumOverviewCollection:
            case NodeType.ReleaseCount:
                e.PreparedItem.DefaultImageSrc = _albImage;
                e.PreparedItem.ExpandedImageSrc = _albImage;
                break;
            // ArtistCount and CreditedArtistCollection are grouped with the artist kinds and show
            // the artist image.
            case NodeType.ArtistCollection:
            case NodeType.ArtistLettercount:
            case NodeType.ArtistOverviewCollection:
            case NodeType.ArtistStartCollection:
            case NodeType.ArtistStartfield:
            case NodeType.CreditedArtistCollection:
            case NodeType.ArtistCount:
                e.PreparedItem.DefaultImageSrc = _artImage;
                e.PreparedItem.ExpandedImageSrc = _artImage;
                break;
            case NodeType.Favorites:
                e.PreparedItem.DefaultImageSrc = _favImage;
                e.PreparedItem.ExpandedImageSrc = _favImage;
                break;
            case NodeType.Playlist:
            case NodeType.SmartPlaylist:
                e.PreparedItem.DefaultImageSrc = _plsImage;
                e.PreparedItem.ExpandedImageSrc = _plsImage;
                break;
            // Playlist folders get their own image, while Playlist, SmartPlaylist and PlaylistItem
            // nodes all share the playlist image.
            case NodeType.PlaylistFolder:
                e.PreparedItem.DefaultImageSrc = _plsFolderImage;
                e.PreparedItem.ExpandedImageSrc = _plsFolderImage;
                break;
            case NodeType.PlaylistItem:
                e.PreparedItem.DefaultImageSrc = _plsImage;
                e.PreparedItem.ExpandedImageSrc = _plsImage;
                break;
            case NodeType.Computer:
                e.PreparedItem.DefaultImageSrc = _myComputerImage;
                e.PreparedItem.ExpandedImageSrc = _myComputerImage;
                break;
            // Drive nodes use the same drive image that level-1 Root nodes get.
            case NodeType.Drive:
                e.PreparedItem.DefaultImageSrc = _myComputerDriveImage;
                e.PreparedItem.ExpandedImageSrc = _myComputerDriveImage;
                break;
            case NodeType.FavoriteFolder:
                e.PreparedItem.DefaultImageSrc = _favFolderImage;
                e.PreparedItem.ExpandedImageSrc = _favFolderImage;
                break;
            // DirectoryExplorer gets the folder closed/open pair, like ContainsAll.
            case NodeType.DirectoryExplorer:
                e.PreparedItem.DefaultImageSrc = _libcImage;
                e.PreparedItem.ExpandedImageSrc = _liboImage;
                break;
            // Folder and File nodes share the tree image and look the same when expanded.
            case NodeType.Folder:
            case NodeType.File:
                e.PreparedItem.DefaultImageSrc = _treeImage;
                e.PreparedItem.ExpandedImageSrc = _treeImage;
                break;
            // ArtistLabel and LabelArtist both show the artist image, while AlbumArtist shows the
            // album image.
            case NodeType.ArtistLabel:
                e.PreparedItem.DefaultImageSrc = _artImage;
                e.PreparedItem.ExpandedImageSrc = _artImage;
                break;
            case NodeType.LabelArtist:
                e.PreparedItem.DefaultImageSrc = _artImage;
                e.PreparedItem.ExpandedImageSrc = _artImage;
                break;
            case NodeType.AlbumArtist:
                e.PreparedItem.DefaultImageSrc = _albImage;
                e.PreparedItem.ExpandedImageSrc = _albImage;
                break;
            case NodeType.Track:
            case NodeType.DirectTrackCollection:
                e.PreparedItem.DefaultImageSrc = _trackImage;
                e.PreparedItem.ExpandedImageSrc = _trackImage;
                break;
            case NodeType.TrackCollection:
                e.PreparedItem.DefaultImageSrc = _trackImage;
                e.PreparedItem.ExpandedImageSrc = _trackImage;
                break;
            case NodeType.Database:
                e.PreparedItem.DefaultImageSrc = _databaseImage;
                e.PreparedItem.ExpandedImageSrc = _databaseImage;
                break;
            // Every user-defined "any" kind, whatever field it groups by, shares the user-defined
            // image.
            case NodeType.UserdefinedAnyCollection:
            case NodeType.UserdefinedAny:
            case NodeType.UserdefinedAnyAlbum:
            case NodeType.UserdefinedAnyAlbumCollection:
            case NodeType.UserdefinedAnyArtist:
            case NodeType.UserdefinedAnyArtistCollection:
            case NodeType.UserdefinedAnyLabel:
            case NodeType.UserdefinedAnyLabelCollection:
            case NodeType.UserdefinedAnyTitle:
            case NodeType.UserdefinedAnyTitleCollection:
                e.PreparedItem.DefaultImageSrc = _userdefImage;
                e.PreparedItem.ExpandedImageSrc = _userdefImage;
                break;
            // Tempo, energy and mood kinds, including the Beatport energy ones, share the
            // mood/tempo image.
            case NodeType.Bpm:
            case NodeType.BpmCollection:
            case NodeType.BpmField:
            case NodeType.BpmFieldCollection:
            case NodeType.Energy:
            case NodeType.EnergyCollection:
            case NodeType.EnergyCollection10:
            case NodeType.EnergyField:
            case NodeType.Mood:
            case NodeType.MoodCollection:
            case NodeType.MoodField:
            case NodeType.BeatportEnergy:
            case NodeType.BeatportEnergyCollection:
            case NodeType.BeatportEnergyField:
                e.PreparedItem.DefaultImageSrc = _moodImage;
                e.PreparedItem.ExpandedImageSrc = _moodImage;
                break;
            // Reached by any NodeType value that has no case of its own above; these nodes show
            // distinct collapsed and expanded images.
            default:
                e.PreparedItem.DefaultImageSrc = _fcImage;
                e.PreparedItem.ExpandedImageSrc = _foImage;
                break;
        }
    }

    /// <summary>
    /// Only AlbumOverview nodes are changed, to the album image in both states. For any other
    /// NodeType the prepared item keeps whatever images it already had, unlike AssignIcon, which
    /// always sets both.
    /// </summary>
    public static void AssignIconArtist(RadTreeViewItemPreparedEventArgs e, GroupedArtistNodeItem item)
    {
        if (item.NodeType == NodeType.AlbumOverview)
        {
            e.PreparedItem.DefaultImageSrc = _albImage;
            e.PreparedItem.ExpandedImageSrc = _albImage;
        }
    }
}
