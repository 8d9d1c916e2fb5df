/*
 * Flat data object implementing INeonAlbum. It carries an album's identity, paths, totals, release
 * details and user flags.
 */
using Helium.Abstractions.Interfaces.Models;
using ZalreLia.Abstractions.Types;
using Neon.Api.Pcl.Models;
using System;
using Helium.Abstractions.Helpers;

namespace Helium.Abstractions.Models
{
    public class HelperAlbum : INeonAlbum
    {
        public string AlbumName { get; set; }
        public string AlbumArtist { get; set; }
        public string AggregatedAlbumName { get; set; }
        public string AlbumPath { get; set; }
        public int AlbumId { get; set; }
        public string AlbumSortOrder { get; set; }
        public string AlbumSubtitle { get; set; }
        public string AlbumPicturePath { get; set; }
        public string AlbumLabel { get; set; }
        public int TotalItems { get; set; }
        public int TotalLength { get; set; }
        public int TotalSize { get; set; }
        /// <summary>
        /// ReleaseType is stored as a byte, while ReleaseTypeString is a separate property that is
        /// set independently.
        /// </summary>
        public byte ReleaseType { get; set; }
        public int ReleaseYear { get; set; }
        public string PartOfSeries { get; set; }
        public int TotalCds { get; set; }
        public string ArtistSortOrder { get; set; }
        public DateTime AddedDate { get; set; }
        public string AlbumVersion { get; set; }
        public int RecordingYear { get; set; }
        public byte Rating { get; set; }
        public bool IsFavourite { get; set; }
        public bool IsVA { get; set; }
        public string AlbumImage { get; set; }
        public string ReleaseTypeString { get; set; }
        public string RatingText { get; }
        /// <summary>
        /// Built on each read; artist X and album Y give "X - Y", and a null part becomes empty
        /// text.
        /// </summary>
        public string AlbumNameWithArtist => $"{AlbumArtist} - {AlbumName}";
        public string ItemTypeString { get; set; }
    }
}
