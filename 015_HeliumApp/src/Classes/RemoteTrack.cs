/*
 * Holds one track's descriptive fields and integer identifiers as plain settable properties with
 * no logic or validation, so every value stays at its default (zero, false or null) until a caller
 * assigns it.
 */
using System;

namespace Helium.App.Classes
{   
    public class RemoteTrack
    {
        public int SongLength { get; set; }
        public int Rating { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }
        public string Artist { get; set; }
        public int Id { get; set; }
        public string Album { get; set; }
        public bool IsFavourite { get; set; }
        public int FileFormat { get; set; }
        public int CurrentCd { get; set; }
        public string CurrentTrack { get; set; }
        public int TotalTracks { get; set; }
        public int AlbumId { get; set; }
        public int ArtistId { get; set; }
        public string Genre { get; set; }
        public int Year { get; set; }
        /// <summary>
        /// Filename is the only property with a nullable annotation; the other string properties
        /// have none, yet all of them start as null.
        /// </summary>
        public string? Filename { get; set; }
        public int ParentId { get; set; }
        public int SongOffset { get; set; }
        public bool Exists { get; set; }
    }
}
