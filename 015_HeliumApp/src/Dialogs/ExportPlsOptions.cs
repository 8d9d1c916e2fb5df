/*
 * Holds the settings for a playlist export: the playlist type, relative paths, extended
 * information, overwrite and the destination path.
 */
using NeonScripting.Models;

namespace Helium.App.Dialogs;

public class ExportPlsOptions
{
    public ScriptExportPlaylistType PlaylistType { get; set; }

    public bool RelativePaths { get; set; }

    public bool ExtendedInformation { get; set; }

    public bool Overwrite { get; set; }

    public string DestinationPath { get; set; }
}
