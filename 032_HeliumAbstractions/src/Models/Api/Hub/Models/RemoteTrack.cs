/*
 * Flat track row that holds artist, album name and genre as plain strings rather than nested
 * objects. ParentId and AlbumId are the ids of related records, and SortIndex and CurrentCd give
 * its place.
 */
namespace Helium.Abstractions.Models.Api.Hub.Models
{
    public class RemoteTrack
    {
        public int Id { get; set; }

        public int ParentId { get; set; }

        public int AlbumId { get; set; }

        public int SongLength { get; set; }

        public int Rating { get; set; }

        public string Title { get; set; }

        public int SortIndex { get; set; }

        public string Artist { get; set; }

        public string AlbumName { get; set; }

        public bool IsFavourite { get; set; }

        public int CurrentCd { get; set; }

        public string Genre { get; set; }
    }
}
