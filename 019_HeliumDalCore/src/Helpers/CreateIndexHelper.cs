/*
 * Holds SQL CREATE INDEX statements as string constants, one complete statement per index. They
 * cover the track detail, album, artist, genre, country, label and rating tables and the tables
 * linking them. The class only stores the text; running a statement is up to the caller.
 */
namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// Every member is const, so the values are compiled into the code that uses them. The index
    /// name written inside each string is the one the database records, so renaming a constant does
    /// not rename an index.
    /// </summary>
    public static class CreateIndexHelper
    {
        /// <summary>
        /// Index query for tbldetail (album_id)
        /// </summary>
        public const string IDX_FK_tblDetail_tblAlbums = "CREATE INDEX idx_FK_tblDetail_tblAlbums on tblDetail(album_id)";
        /// <summary>
        /// Foreign-key support indexes, each on the column a relation table uses to point at its
        /// parent. tblArtistRelations gets two, one on Artist_ID and one on RelatedArtist_ID, so
        /// lookups from either side of a relation have an index.
        /// </summary>
        public const string IDX_FK_tblArtistRelations_tblArtists = "CREATE INDEX idx_FK_tblArtistRelations_tblArtists on tblArtistRelations(Artist_ID)";
        public const string IDX_FK_tblArtistRelations_tblArtists1 = "CREATE INDEX idx_FK_tblArtistRelations_tblArtists1 on tblArtistRelations(RelatedArtist_ID)";
        public const string IDX_FK_tblArtists_tblCountries = "CREATE INDEX idx_FK_tblArtists_tblCountries on tblArtists(Country_ID)";
        public const string IDX_FK_tblArtist_x_Detail_tblArtists = "CREATE INDEX idx_FK_tblArtist_x_Detail_tblArtists on tblArtist_x_Detail(Artist_ID)";
        public const string IDX_FK_tblArtist_x_Detail_tblDetail = "CREATE INDEX idx_FK_tblArtist_x_Detail_tblDetail on tblArtist_x_Detail(Detail_ID)";

        /// <summary>
        /// Indexes for tblDetail
        /// </summary>
        public const string IDX_tblDetail_album_id = "CREATE INDEX IDX_tblDetail_album_id on tblDetail(album_id)";
        /// <summary>
        /// A two-column index on (album_id, detail_id) also serves filters on album_id alone,
        /// because album_id is its leading column.
        /// </summary>
        public const string IDX_tblDetail_album_id_detail_id = "CREATE INDEX IDX_tblDetail_album_id_detail_id on tblDetail(album_id, detail_id)";
        /// <summary>
        /// The remaining tblDetail indexes are single-column, one per searchable or sortable text
        /// field, such as path, filename, artist, genre and the sort-order columns.
        /// </summary>
        public const string IDX_tblDetail_path = "CREATE INDEX IDX_tblDetail_path on tblDetail(path)";
        public const string IDX_tblDetail_filename = "CREATE INDEX IDX_tblDetail_filename on tblDetail(filename)";
        public const string IDX_tblDetail_artist = "CREATE INDEX IDX_tblDetail_artist on tblDetail(artist)";
        public const string IDX_tblDetail_title = "CREATE INDEX IDX_tblDetail_title on tblDetail(title)";
        public const string IDX_tblDetail_album = "CREATE INDEX IDX_tblDetail_album on tblDetail(album)";
        public const string IDX_tblDetail_artistsortorder = "CREATE INDEX IDX_tblDetail_artistsortorder on tblDetail(artistsortorder)";
        public const string IDX_tblDetail_titlesortorder = "CREATE INDEX IDX_tblDetail_titlesortorder on tblDetail(titlesortorder)";
        public const string IDX_tblDetail_albumsortorder = "CREATE INDEX IDX_tblDetail_albumsortorder on tblDetail(albumsortorder)";
        public const string IDX_tblDetail_genre = "CREATE INDEX IDX_tblDetail_genre on tblDetail(genre)";
        public const string IDX_tblDetail_publisher = "CREATE INDEX IDX_tblDetail_publisher on tblDetail(publisher)";
        public const string IDX_tblDetail_remix = "CREATE INDEX IDX_tblDetail_remix on tblDetail(remix)";
        public const string IDX_tblDetail_grouping = "CREATE INDEX IDX_tblDetail_grouping on tblDetail(grouping)";
        public const string IDX_tblDetail_album_artist = "CREATE INDEX IDX_tblDetail_album_artist on tblDetail(AlbumArtist)";
        public const string IDX_tblDetail_album_artist_sort_order = "CREATE INDEX IDX_tblDetail_album_artist_sort_order on tblDetail(AlbumArtistSortOrder)";

        /// <summary>
        /// Indexes for tblAlbums
        /// </summary>
        public const string IDX_tblAlbums_albumname = "CREATE INDEX IDX_tblAlbums_albumname on tblAlbums(AlbumName)";
        /// <summary>
        /// The tblAlbums indexes cover name, sort orders, label, album artist and AlbumPath; the
        /// path index serves lookups of an album by its folder.
        /// </summary>
        public const string IDX_tblAlbums_albumsortorder = "CREATE INDEX IDX_tblAlbums_albumsortorder on tblAlbums(AlbumSortorder)";
        public const string IDX_tblAlbums_albumlabel = "CREATE INDEX IDX_tblAlbums_albumlabel on tblAlbums(AlbumLabel)";
        public const string IDX_tblAlbums_albumartist = "CREATE INDEX IDX_tblAlbums_albumartist on tblAlbums(AlbumArtist)";
        public const string IDX_tblAlbums_artist_sortorder = "CREATE INDEX IDX_tblAlbums_artist_sortorder on tblAlbums(ArtistSortOrder)";
        public const string IDX_tblAlbums_album_path = "CREATE INDEX IDX_tblAlbums_album_path on tblAlbums(AlbumPath)";

        /// <summary>
        /// Indexes for tblArtists
        /// </summary>
        public const string IDX_tblArtists_artistname = "CREATE INDEX IDX_tblArtists_artistname on tblArtists(ArtistName)";
        public const string IDX_tblArtists_artistsortorder = "CREATE INDEX IDX_tblArtists_artistsortorder on tblArtists(ArtistSortorder)";

        /// <summary>
        /// Indexes for tblArtist_x_Detail
        /// </summary>
        public const string IDX_tblArtist_x_Detail_artist = "CREATE INDEX IDX_tblArtist_x_Detail_artist on tblArtist_x_Detail(artist)";
        public const string IDX_tblArtist_x_Detail_artist_sortorder = "CREATE INDEX IDX_tblArtist_x_Detail_artist_sortorder on tblArtist_x_Detail(ArtistSortOrder)";

        /// <summary>
        /// tblGenre_x_detail indexes
        /// </summary>
        public const string IDX_tblGenre_x_detail_genre_id = "CREATE INDEX idx_FK_tblGenDet_Genre on tblGenre_x_detail(genre_id);";
        /// <summary>
        /// The index name ends in Genre2 although it covers detail_id. A DROP INDEX must use the
        /// name inside the string, not the constant name.
        /// </summary>
        public const string IDX_tblGenre_x_detail_detail_id = "CREATE INDEX idx_FK_tblGenDet_Genre2 on tblGenre_x_detail(detail_id);";

        /// <summary>
        /// tblGenres
        /// </summary>
        public const string IDX_tblGenre_genreName = "CREATE INDEX idx_fk_tblgen_gen on tblGenres(genrename);";
        /// <summary>
        /// Named idx_fk_tblgen_gen1 although it covers genre_id; as above, the name in the
        /// statement is the one the database knows.
        /// </summary>
        public const string IDX_tblGenre_genreid = "CREATE INDEX idx_fk_tblgen_gen1 on tblGenres(genre_id);";

        /// <summary>
        /// tblCountries
        /// </summary>
        public const string IDX_tblcountry_countryid = "CREATE INDEX idx_tblcountry_countryid on tblCountries(country_id);";
        /// <summary>
        /// tblCountries is indexed on both its id and its name, so lookups by either column have an
        /// index.
        /// </summary>
        public const string IDX_tblcountry_countryname = "CREATE INDEX idx_tblcountry_countryname on tblCountries(countryname);";

        /// <summary>
        /// tblArtistRating
        /// </summary>
        public const string IDX_artistrating_artist_id = "CREATE INDEX idx_artistrating_artist_id on tblartistrating(artist_id);";
        /// <summary>
        /// tblLabels indexes
        /// </summary>
        public const string idx_FK_tblLdx = "CREATE INDEX idx_FK_tblLdx on tbllabels_x_detail(detail_id)";

        /// <summary>
        /// tblArtistRating
        /// </summary>
        public const string IDX_artistrating_user_id = "CREATE INDEX idx_artistrating_user_id on tblartistrating(user_id);";

        /// <summary>
        /// tblArtists
        /// </summary>
        public const string IDX_artists_totalitems = "CREATE INDEX IDX_artists_totalitems on tblArtists(TotalItems);";
    }
}
