/*
 * Links one detail row to one artist, with that artist's function and position in the order.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

public class MultipleArtistHolder
{
    public int DetailId { get; set; }

    public int ArtistId { get; set; }

    public string ArtistFunction { get; set; }

    public int OrderNumber { get; set; }

    // visual fields
    public string Artist { get; set; }

    public string ArtistSortOrder { get; set; }
}
