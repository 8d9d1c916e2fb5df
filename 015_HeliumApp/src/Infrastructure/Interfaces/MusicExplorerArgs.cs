/*
 * Criteria for opening the music explorer; Undefined is the zero default.
 */
namespace Helium.App.Infrastructure.Interfaces;

public enum MusicExplorerArgs
{
    Undefined,
    Artist,
    Album,
    Title,
    Genre,
    Year,
    Folder,
    Label,
    Series
}
