/*
 * Read-only access to the selected tracks, albums and artists, plus a single selected album, all
 * as Neon interface types.
 */
using System.Collections.Generic;
using Helium.Abstractions.Interfaces.Models;

namespace Helium.App.Infrastructure.Interfaces;

public interface ISelectedFilesLocator
{
    IEnumerable<INeonTrack> Tracks { get; }
    IEnumerable<INeonAlbum> Albums { get; }
    IEnumerable<INeonArtist> Artists { get; }
    INeonAlbum SelectedAlbum { get; }
}
