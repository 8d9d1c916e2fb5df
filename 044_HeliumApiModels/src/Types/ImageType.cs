/*
 * Lists image kinds with fixed codes; Other jumps to 99.
 */
namespace Helium.Api.Models.Types;

public enum ImageType
{
    Artist = 0,
    Album = 1,
    Label = 2,
    Playlist = 3,
    Folder = 4,
    Converter = 5,
    Streamer = 6,
    Other = 99
}
