/*
 * Album record with title, subtitle, album artist, picture path, favourite flag, rating, release
 * year and type, added date and its Track collection, plus TotalItems and Index integers.
 */
using System;
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.Entities
{
    public class Album
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string AlbumArtist { get; set; }

        public string AlbumPicturePath { get; set; }

        public bool IsFavourite { get; set; }

        /// <summary>
        /// Rating is a byte here, so it holds 0 to 255, while Artist.Rating is an int.
        /// </summary>
        public byte Rating { get; set; }
            
        public int ReleaseYear { get; set; }

        public DateTime AddedDate { get; set; }

        public ReleaseType ReleaseType { get; set; }

        public IEnumerable<Track> Tracks { get; set; }

        public int TotalItems { get; set; }

        public int Index { get; set; }
    }
}
