/*
 * Holds the artist, title, album, genre and track number that ApplyTags writes onto the joined
 * file.
 */
namespace Helium.App.Features.Joiner
{
    public class ResultJoinTags
    {
        public string Artist { get; set; }

        public string Title { get; set; }

        public string Album { get; set; }

        public string Genre { get; set; }

        public int TrackNumber { get; set; }

    }
}
