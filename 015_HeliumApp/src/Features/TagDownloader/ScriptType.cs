/*
 * Ten script categories numbered 0 to 9; ScriptTypeTagDownloader is 0 and the default,
 * ScriptTypeTrackInfo is last.
 */
namespace Helium.App.Features.TagDownloader;

public enum ScriptType
{    
    ScriptTypeTagDownloader,
    
    ScriptTypeLyrics,
    
    ScriptTypeAlbumPicture,
    
    ScriptTypeArtistPicture,
    
    ScriptTypeLabelPicture,
    
    ScriptTypeLabelInfo,
    
    ScriptTypeArtistInfo,
    
    ScriptTypeAlbumInfo,
    
    ScriptTypeGeneral,

    ScriptTypeTrackInfo
}
