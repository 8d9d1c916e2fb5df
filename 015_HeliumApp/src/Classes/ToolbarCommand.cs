/*
 * Toolbar commands with implicit values 0 through 55 in declaration order, roughly library and
 * account tasks first, then view switches, then tagging, file and automation tools. Appending a
 * member at the end keeps existing values stable; inserting one anywhere else shifts every later
 * value.
 */
namespace Helium.App.Classes;

public enum ToolbarCommand
{
    AddToDatabase,
    
    CdRipper,
    
    UpdateLibrary,
    
    Backup,
    
    Restore, 
    
    LibraryManagement,
    
    ManageUsers,
    
    CopyFiles,
    
    MoveFiles,
    
    Logout,
    
    Exit,
    
    MusicExplorer,
    
    ReleasesView,
    
    ArtistsView,
    
    LabelsView,
    
    TracksView,
    
    PlaylistsView,
    
    GenresView,
    
    YearsView,
    
    StatisticsView,
    
    MyComputerView,
    
    ToggleVisualization,
    
    AdvancedSearch,
    
    AdvancedTagEditor,
    
    TagEditor,
    
    EditSubtracks,
    
    CopyTags,
    
    SplitFile,
    
    JoinFile,
    
    ConvertFiles,
    
    AnalyseFiles,
    
    RenameFiles,
    
    DuplicateFinder,
    
    ManageAlbumCollections,
    
    ManageGenres,
    
    RunScript,
    
    DownloadAlbumPictures,
    
    SaveAlbumPicturesToTags,
    
    DownloadArtstPictures,
    
    Options,
    
    CheckForUpdates,
    
    ClearPlayQueue,
    
    SelectColumns,
    
    FileSync,
    
    ToggleMultiselect,
    
    MoveFolder,
    
    RunAction,
    
    /// <summary>
    /// The three numbered default actions hold consecutive values 47, 48 and 49, so
    /// RunDefaultActionN equals 46 plus N.
    /// </summary>
    RunDefaultAction1,
    
    RunDefaultAction2,
    
    RunDefaultAction3,
    
    RunDefaultScript,
    
    EditMultipleArtists,
    
    AutoTagWithDiscogs,
    
    BrowseAndSearch,
    
    FilenameToTag,
    
    BrowseInWindowsExplorer
}
