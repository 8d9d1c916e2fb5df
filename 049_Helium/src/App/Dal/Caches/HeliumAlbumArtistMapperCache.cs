/*
 * Keeps two keyed maps, one of integer lists and one of string lists, and Assign refills both from
 * the caller's dictionaries. The same two dictionary objects are kept throughout, so references to
 * AlbumArtistMapper or CommandsDictionary stay valid across calls.
 */
using Helium.App.Dal.Interfaces;

namespace Helium.App.Dal.Caches;

public class HeliumAlbumArtistMapperCache : IHeliumAlbumArtistMapperCache
{
    private readonly Dictionary<int, List<string>> _commands = new();
    private readonly Dictionary<int, List<int>> _cache = new();

    public Dictionary<int, List<int>> AlbumArtistMapper
    {
        get => _cache;
    }

    public Dictionary<int, List<string>> CommandsDictionary
    {
        get => _commands;
    }

    public void Assign(Dictionary<int, List<int>> albumArtistMapper, Dictionary<int, List<string>> commands)
    {
        if (_cache.Keys.Count > 0)
        {
            // Old lists are emptied before being dropped, so any code still holding one of them
            // sees it empty after Assign.
            foreach (var (_, list) in _cache)
            {
                list.Clear();
                list.TrimExcess();
            }

            _cache.Clear();
        }

        foreach (var keyValuePair in albumArtistMapper)
        {
            // The incoming list objects are stored themselves, not copied.
            _cache.TryAdd(keyValuePair.Key, keyValuePair.Value);
        }

        if (_commands.Keys.Count > 0)
        {
            foreach (var (_, list) in _commands)
            {
                list.Clear();
                list.TrimExcess();
            }

            _commands.Clear();
        }

        foreach (var keyValuePair in commands)
        {
            _commands.TryAdd(keyValuePair.Key, keyValuePair.Value);
        }
    }
}
