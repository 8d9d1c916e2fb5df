/*
 * Reads and writes picture paths on single rows. The three getters each run a scalar query from
 * ImageDataAccessSql with one id parameter. The two setters run an UPDATE defined in this class
 * with the path and the id.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Interfaces.Data;

namespace Helium.Api.Dal.Core
{
    /// <summary>
    /// The picture paths stored with artists, albums and labels; an unknown id reads as an empty
    /// path.
    /// </summary>
    public class ImageDataAccess : IImageDataAccess
    {
        /// <summary>
        /// The placeholder names in these statements must match the DatabaseParameter keys built in
        /// the setters.
        /// </summary>
        private const string SET_ARTIST_IMAGE_PATH = "UPDATE tblArtists SET ArtistPicturePath = @path WHERE Artist_ID = @artistid";
        private const string SET_ALBUM_IMAGE_PATH = "UPDATE tblAlbums SET AlbumPicturePath = @path WHERE Album_ID = @albumid";

        private readonly IDataAccessBase _dataAccessBase;

        public ImageDataAccess(IDataAccessBase dataAccessBase)
        {
            _dataAccessBase = dataAccessBase;
        }

        public string GetArtistImagePath(int artistId)
        {
            // The key @artistid must match the placeholder in the ArtistImagePath query; the album
            // and label getters follow the same pattern with their own keys.
            return _dataAccessBase.ExecuteScalarAsString(ImageDataAccessSql.ArtistImagePath(),
                new List<DatabaseParameter> { new DatabaseParameter("@artistid", artistId) });
        }

        public string GetAlbumImagePath(int albumId)
        {
            return _dataAccessBase.ExecuteScalarAsString(ImageDataAccessSql.AlbumImagePath(),
                new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) });
        }

        public string GetLabelImagePath(int labelId)
        {
            return _dataAccessBase.ExecuteScalarAsString(ImageDataAccessSql.LabelImagePath(),
                new List<DatabaseParameter> { new DatabaseParameter("@labelid", labelId) });
        }

        public void SetArtistImagePath(int artistId, string path)
        {
            // An id with no row makes the UPDATE match nothing, so the call changes no data and
            // raises no error.
            _dataAccessBase.ExecuteNonQuery(SET_ARTIST_IMAGE_PATH,
                new List<DatabaseParameter> { new DatabaseParameter("@path", path), new DatabaseParameter("@artistid", artistId) });
        }

        public void SetAlbumImagePath(int albumId, string path)
        {
            _dataAccessBase.ExecuteNonQuery(SET_ALBUM_IMAGE_PATH,
                new List<DatabaseParameter> { new DatabaseParameter("@path", path), new DatabaseParameter("@albumid", albumId) });
        }
    }
}
