/*
 * Declares how artist rows are loaded as HeliumArtist objects: lists of artists or album artists
 * filtered by a string argument, one artist by id without detail, or one artist read from a reader
 * the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Types;
using Helium.App.Dal;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.App.Dal.Interfaces;
using Helium.Core.Utils;
using Helium.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Interfaces
{
    /// <summary>
    /// Artist rows as HeliumArtist (ArtistRepository).
    /// </summary>
    public interface IArtistRepository
    {
        Task<List<HeliumArtist>> GetArtistsAsync(string arg);
        Task<List<HeliumArtist>> GetAlbumArtistsAsync(string arg);
        Task<HeliumArtist> GetSpecificArtistNoDetailAsync(int artistId);
        /// <summary>
        /// The caller supplies the reader and decides which row it is on.
        /// </summary>
        Task<HeliumArtist> GetArtistFromReaderAsync(DbDataReader reader);
    }
}
