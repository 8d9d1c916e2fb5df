/*
 * Declares a cache that holds two int-keyed dictionaries, one mapping to int lists and one to
 * string lists, which Assign receives together in a single call.
 */
namespace Helium.App.Dal.Interfaces;

public interface IHeliumAlbumArtistMapperCache
{
    Dictionary<int, List<int>> AlbumArtistMapper { get; }
    Dictionary<int, List<string>> CommandsDictionary { get; }
    void Assign(
        Dictionary<int, List<int>> albumArtistMapper,
        Dictionary<int, List<string>> commands
    );
}
