/*
 * Holds an artist name and a command string for one album artist entry.
 */
namespace Helium.Abstractions.Types;

public class MultipleAlbumArtistHolder
{
    public string Artist { get; set; }

    public string Command { get; set; }
}
