/*
 * Carries one file's tag and path data during adding, with album fields and an AlbumId and
 * AlbumGuid that refer to its album.
 */
using System;

namespace Helium.Abstractions.Types
{
    public class AddFileItem
    {
        public int DetailId { get; set; }
        public int AlbumId { get; set; }
        public string Filename { get; set; }
        public string Album { get; set; }
        public string Artist { get; set; }
        public string AlbumArtist { get; set; }
        public string ArtistSortOrder { get; set; }
        public string AlbumArtistSortOrder { get; set; }
        public string AlbumSubtitle { get; set; }
        public string Path { get; set; }
        public string ShortPath { get; set; }
        public bool IsCdPath { get; set; }
        /// <summary>
        /// A Guid property, so when unset it holds Guid.Empty rather than null.
        /// </summary>
        public Guid AlbumGuid { get; set; }
        public string AlbumVersion { get; set; }
        public string AlbumLabel { get; set; }
        public string OriginalPath { get; set; }
        public int AlbumYear { get; set; }
        /// <summary>
        /// The release type of the track's album (the rename sets it from the track).
        /// </summary>
        public int ItemType { get; set; }
    }
}
