/*
 * Declares one shared, settable switch for splitting multiple album artists.
 */
namespace Helium.Abstractions.Interfaces;

public interface ISharedSettings {
    bool AutoSplitMultipleAlbumArtists { get; set; }
}
