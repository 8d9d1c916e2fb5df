/*
 * Writes tracks to filename and returns a bool; relativePath is required and extendedInformation
 * defaults to true.
 */
using Helium.Abstractions.Interfaces.Models;
using System.Collections.Generic;

namespace Helium.App.Infrastructure.Interfaces;

public interface IPlaylistExport
{
    bool ExportPlaylist(string filename, bool relativePath, IEnumerable<INeonTrack> tracks, bool extendedInformation = true);
}
