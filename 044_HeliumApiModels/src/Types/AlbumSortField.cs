/*
 * Lists album sort keys with fixed codes, Random being 4.
 */
namespace Helium.Api.Models.Types;

public enum AlbumSortField
{
    Album = 0,
    Artist = 1,
    Year = 2,
    AddedDate = 3,
    Random = 4
}
