/*
 * Declares three ways to load album rows as HeliumAlbum lists: all albums asynchronously, albums
 * filtered by an inStatement and an argument asynchronously, or the filtered set synchronously.
 */
using Helium.Models;
using System;
using System.Collections.Generic;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Dal.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;
using Helium.App.Models;
using Helium.Dal.Core;
using System.Data.Common;
using Helium.App.Models.Types;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Core.Utils;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Interfaces
{
    /// <summary>
    /// Album rows as HeliumAlbum (AlbumRepository).
    /// </summary>
    public interface IAlbumRepository
    {
        Task<List<HeliumAlbum>> GetAlbumsAllAsync();
        Task<List<HeliumAlbum>> GetAlbumsAsync(string inStatement, string arg);
        /// <summary>
        /// GetAlbumsOld takes the same two arguments as GetAlbumsAsync but returns the list
        /// directly instead of a Task.
        /// </summary>
        List<HeliumAlbum> GetAlbumsOld(string inStatement, string arg);
    }
}
