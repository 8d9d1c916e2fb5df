/*
 * Reads volumes one level at a time. Both public methods run a query through GetVolumes, which
 * maps id and name by position. GetVolumes also stamps every result with the parent id it was
 * asked for.
 */
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.sql;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;

namespace Helium.Api.Dal.Core
{
    /// <summary>
    /// Volumes (collections of the desktop's volume tree), read by parent.
    /// </summary>
    public class VolumeDataAccess : IVolumeDataAccess
    {
        private readonly IDataAccessBase _dataAccessBase;

        public VolumeDataAccess(IDataAccessBase dataAccessBase)
        {
            _dataAccessBase = dataAccessBase;
        }

        public IEnumerable<Volume> GetRootVolumes()
        {
            // Root volumes are given ParentId 0; the value is set here rather than read from the
            // row.
            return GetVolumes(VolumeDataAccessSql.GetRootVolumes(), new List<DatabaseParameter>(), 0);
        }

        public IEnumerable<Volume> GetVolumesInVolume(int volumeId)
        {
            return GetVolumes(VolumeDataAccessSql.GetVolumesInVolume(),
                new List<DatabaseParameter> { new DatabaseParameter("@volumeid", volumeId) }, volumeId);
        }

        private List<Volume> GetVolumes(string query, List<DatabaseParameter> dbParameters, int parentId)
        {
            var volumes = new List<Volume>();
            using (var connection = _dataAccessBase.GetConnection())
            using (DbDataReader reader = _dataAccessBase.ExecuteReader(query, dbParameters, connection))
            {
                // No rows yield an empty list, never null.
                while (reader.Read())
                {
                    volumes.Add(new Volume
                    {
                        Id = _dataAccessBase.GetDbInteger(reader, 0),
                        Name = _dataAccessBase.GetDbString(reader, 1),
                        ParentId = parentId
                    });
                }
            }

            return volumes;
        }
    }
}
