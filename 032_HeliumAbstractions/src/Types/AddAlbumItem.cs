/*
 * Mutable record for one album during adding to the database. It holds ids, names, paths, state,
 * picture and label details, and the album's artists.
 */
using Helium.Abstractions.Constants;
using System;
using System.Collections.Generic;

namespace Helium.Abstractions.Types
{
    public class AddAlbumItem
    {
        public int AlbumId { get; set; }
        public string AlbumName { get; set; }
        public string AlbumArtist { get; set; }
        public string AlbumPath { get; set; }
        public AlbumState AlbumState { get; set; }
        /// <summary>
        /// Set to a new random Guid in the constructor, so items can be told apart even while
        /// AlbumId is still 0.
        /// </summary>
        public Guid AlbumGuid { get; set; }
        public bool DeleteItem { get; set; }
        public string NewPath { get; set; }
        public string OriginalPath { get; set; }
        public DateTime AddedDate { get; set; }
        public string LocatedPicture { get; set; }
        public bool PictureFromTags { get; set; }
        public string AlbumVersion { get; set; }
        public string CatalogId { get; set; }
        public string AlbumLabel { get; set; }
        public int AlbumYear { get; set; }
        public bool PictureIsUpdated { get; set; }
        public string AlbumArtistText { get; set; }
        /// <summary>
        /// Not initialised, so it stays null until a caller assigns a list.
        /// </summary>
        public List<MultipleAlbumArtistHolder> AlbumArtists { get; set; }

        public AddAlbumItem()
        {
            AlbumGuid = Guid.NewGuid();
        }
    }
}
