namespace Helium.App.Features.ContextMenuDesigner;

/// <summary>
/// None is 0, so a default value means no action. Members are numbered implicitly in declaration
/// order across every section. Inserting one in the middle shifts the values of all later commands,
/// including those in the album, browsing, play-queue and computer-view groups. New actions
/// therefore belong at the end if values are stored.
/// </summary>
public enum CustomContextMenuItemAction
{
    //
    // No action.
    //
    None,
    
    // =========================
    //  Track-related commands
    // =========================
    
    //
    // Rating commands
    //
    SetRating, // e.g. one of 0..5 in the menu

    //
    // Release type commands (Single, EP, Compilation, etc.)
    //
    SetReleaseType,

    //
    // Favourite
    //
    SetFavourite,

    //
    // Tags
    //
    EditTags, // opens the tag editor

    //
    // Queue [Next -> Last]
    //
    QueueNext,
    /// <summary>
    /// QueueNext comes directly before QueueLast.
    /// </summary>
    QueueLast,

    //
    // Playlist
    //
    AddToPlaylist,
    AddToDefaultPlaylist,

    //
    // Copy/Move Tracks to folder
    //
    CopyToFolder,
    MoveToFolder,

    //
    // Explore
    //
    Explore,

    //
    // Column actions
    //
    SelectColumns,
    /// <summary>
    /// Column actions are kept together.
    /// </summary>
    AutosizeColumns,
    ToggleEditMode,
    
    //
    // Tagging Tools 
    //
    TaggingTools,
    
    //
    // Add to synchronization
    //
    AddToSynchronization,

    //
    // Scripts
    //
    Scripts,

    //
    // Playlists
    //
    ExportToM3U,
    /// <summary>
    /// The export formats are contiguous members.
    /// </summary>
    ExportToM3U8,
    ExportToPLS,
    ExportToExcel,
    
    /// <summary>
    /// AssignToVolume and ClearAssignedVolumes are paired operations.
    /// </summary>
    AssignToVolume,
    ClearAssignedVolumes,

    UpdateFiles,
    
    ExternalApplications,
    
    MoveToAlbum,

    TrackDetails,
    
    Rename,

    Remove,

    // =========================
    //  Album-related commands
    // =========================
    Properties, // edit the current album

    /// <summary>
    /// Tagging and library entries continue numbering from the track section above.
    /// </summary>
    AdvancedTagEditor,
    TagEditor,
    AddToLibrary,

    // CD Ripping/Add:
    CdRipper,
    /// <summary>
    /// ReRipCd sits next to CdRipper under the CD section.
    /// </summary>
    ReRipCd,

    UpdateLibrary,
    ManageLibrary, // The dialog with the “big” menu
    ManageUsers, // The dialog with the “big” menu

    ManageAlbumCollections, // the big menu
    ManageGenres, // The dialog with the “big” menu

    ManageCollectionVolumes, // Add/Remove volumes
    Backup,
    Restore,

    AdvancedSearch, // The modal advanced search dialog

    FilenameToTags,
    AutoTagWithDiscogs,
    EditSubtracks,
    CopyTags,
    EditMultipleArtists,
    RenameFiles,
    ConvertFiles,
    Automation,
    FindDuplicates,
    AnalyseFiles,
    SplitFile,
    JoinFiles,

    FileSynchronization,

    AlbumPictureManager,
    ArtistPictureManager,
    VolumeGain,

    // Browsing
    BrowseArtistInMusicExplorer,
    
    BrowseArtistInArtistView,
    
    BrowseArtistInSearch,
    
    BrowseAlbumInMusicExplorer,
    
    BrowseAlbumInAlbumView,
    
    BrowseAlbumInSearch,
    
    BrowseTitleInMusicExplorer,
    
    BrowseTitleInSearch,
    
    BrowseGenreInMusicExplorer,
    
    BrowseGenreInGenreView,
    
    BrowseYearInMusicExplorer,
    
    BrowseYearInYearView,
    
    BrowseYearInSearch,
    
    BrowseLabelInMusicExplorer,
    
    BrowseLabelInLabelView,
    
    BrowseFolderInMusicExplorer,
    
    BrowseFolderInWindowsExplorer,

    // Playqueue
    CustomizeContextMenu,
    MoveFirst,
    MoveLast,
    MoveUp,
    MoveDown,
    Shuffle,
    RemoveAll,
    CenterActiveTrack,
    ToggleColumnFilters,

    // Album View
    ChangeAlbumArtist,
    ChangeArtistSortOrder,
    EditAlbumReview,
    AlbumCollections,
    ChangePicture,
    DownloadPicture,
    PastePicture,
    ViewOriginalPicture,
    RemovePicture,
    SaveAlbumPictureToTags,
    LoadAlbumPictureFromTags,

    // Computer View
    EnableMultiSelect,
    SelectAll,
    SelectNone,
    Options,
    BrowseSelectedAlbums,

    /// <summary>
    /// VisualFields is the last member.
    /// </summary>
    VisualFields
}
