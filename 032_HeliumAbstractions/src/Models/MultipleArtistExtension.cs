/*
 * Copies a MultipleArtists by adding each source item's command, artist and sort order to a new
 * instance in the same order. The fourth AddItem argument is always an empty string.
 */
namespace Helium.Abstractions.Models
{
    public static class MultipleArtistExtension
    {
        public static MultipleArtists Clone(this MultipleArtists source)
        {
            var multipleArtists = new MultipleArtists();
            
            foreach (var item in source.Items)
            {
                multipleArtists.AddItem(item.Command, item.Artist, item.ArtistSortOrder, "");
            }

            return multipleArtists;
        }
    }
}
