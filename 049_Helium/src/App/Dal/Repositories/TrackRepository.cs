/*
 * Loads tracks from the database for the active user. A flag chooses between two queries from
 * TrackSqlRepository. The query runs on a connection from the base repository, and each row is
 * mapped into a HeliumTrack along with its position.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Core.Utils;
using Helium.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories;

public class TrackRepository(
    IConnection connection,
    IImLog log,
    IExtendedLogging extendedLogging,
    IConnectionProps connectionProps,
    IFromGenerator fromGenerator)
    : RepositoryBase(connection, log, extendedLogging, connectionProps, fromGenerator), ITrackRepository
{
    public async Task<List<HeliumTrack>> GetTracksAsync(string arg, bool isOptimized = false)
    {
        // When isOptimized is true, arg is ignored.
        var query = isOptimized ? TrackSqlRepository.GetCacheTracksNoWhere() : TrackSqlRepository.GetAllTracks(arg);
        var pars = new List<DatabaseParameter>
        {
            new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        var res = new List<HeliumTrack>();
        // This is the zero-based row position passed to the mapper, so the first row gets 0 and
        // the second gets 1.
        var iterator = 0;
            
        using var con = GetConnection;
        // The reader is declared after the connection, so it is disposed first when the method
        // ends.
        await using var reader = await base.ExecuteReaderAsync(query, con, pars);
        while (await reader.ReadAsync())
        {
            res.Add(await ReaderHelpers.GetTrackFromReaderAsync(reader, iterator++).ConfigureAwait(false));
        }

        // If there are no rows, this returns an empty list, not null.
        return res;    
    }
}
