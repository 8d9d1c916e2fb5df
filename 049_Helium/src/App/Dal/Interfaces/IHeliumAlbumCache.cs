/*
 * Declares an int-keyed album cache exposed as a ConcurrentDictionary; unlike the genre and track
 * caches, Add takes only the album, with no separate id argument.
 */
using Helium.Models;
using Helium.App.Models.Types;
using System.Collections.Concurrent;

namespace Helium.App.Dal.Interfaces;

public interface IHeliumAlbumCache
{
    HeliumAlbum GetById(int id);
    bool Exists(int id);
    void Add(HeliumAlbum album);
    ConcurrentDictionary<int, HeliumAlbum> Data { get; }
    void Remove(int id);
    void Clear();
    int Count { get; }
}
