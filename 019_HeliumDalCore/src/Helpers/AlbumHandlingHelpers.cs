/*
 * Reads the detail ids that belong to one album with a single query. The injected repository base
 * supplies the connection, the reader and the integer conversion of each row.
 */
using System.Collections.Generic;
using System.Data.Common;

using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;

namespace Helium.Dal.Core.Helpers
{
    public class AlbumHandlingHelpers : IAlbumHandlingHelpers
    {
        private readonly IRepositoryBase _repositoryBase;

        public AlbumHandlingHelpers( IConnectionData connectionData, IRepositoryBase repositoryBase )
        {
            _repositoryBase = repositoryBase;
        }

        /// <summary>
        /// Returns ids in the order the reader yields them, or an empty list when the album has no
        /// detail rows.
        /// </summary>
        public List<int> DetailIdsForAlbum( int albumId )
        {
            var detailIds = new List<int>();

            var sql = string.Format( "SELECT detail_id FROM tblDetail WHERE album_id={0}", albumId );

            // The nested usings dispose the reader before the connection it reads from.
            using( var con = _repositoryBase.GetConnection() )
            {
                using( var reader = _repositoryBase.ExecuteReader( sql, con ) )
                {
                    while( reader.Read() )
                    {
                        detailIds.Add( _repositoryBase.GetDbInteger( reader, 0 ) );
                    }
                }
            }

            return detailIds;
        }
    }
}
