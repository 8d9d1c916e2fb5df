/*
 * Tagging tool actions numbered 0 to 21: nine Extract variants (0–8), five SwitchWith variants
 * (9–13), then the apply, replace, capitalize, filename and download actions.
 */
namespace Helium.App.Features.ContextMenuDesigner;

public enum TaggingToolsActions
{
    ExtractTitleRemix,

    ExtractTitleSubtitle,

    ExtractTitleRemixSubtitle,

    ExtractArtistDashTitle,

    ExtractArtistSlashTitle,

    ExtractTitleDashArtist,

    ExtractTitleSlashArtist,

    ExtractCustom,

    ExtractMultipleArtists,

    SwitchWithArtist,

    SwitchWithTitle,

    SwitchWithAlbum,

    SwitchWithRemix,

    SwitchWithSubtitle,

    Apply,

    ApplyDown,

    Replace,

    AutoTrack,

    Capitalize,

    FilenameToTag,

    DownloadAlbum,

    DownloadTrackInfo
}
