/*
 * Builds Label objects from the queries in LabelDataAccessSql. All list methods go through
 * GetLabels, which maps one row to one Label by column position. GetById then fills in the single
 * label from two more aggregate queries, the second filtered by the current user's id from
 * IHeliumUser. Each query opens and disposes its own connection, and the queries run one after
 * another.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.sql;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;
using Streamer.Models.Api;

namespace Helium.Api.Dal.Core
{
    /// <summary>
    /// Record labels of the library: the labels that have tracks, their letters, one label with
    /// its totals for the current user, and its sub-labels.
    /// </summary>
    public class LabelDataAccess : ILabelDataAccess
    {
        private readonly IDataAccessBase _dataAccessBase;
        /// <summary>
        /// Used only in GetById, to limit the rating and favourite totals to one user.
        /// </summary>
        private readonly IHeliumUser _heliumUser;

        public LabelDataAccess(IDataAccessBase dataAccessBase, IHeliumUser heliumUser)
        {
            _dataAccessBase = dataAccessBase;
            _heliumUser = heliumUser;
        }

        public IEnumerable<Label> GetAll()
        {
            return GetLabels(LabelDataAccessSql.GetAll(), new List<DatabaseParameter>());
        }

        /// <summary>
        /// Null when no label has the id.
        /// </summary>
        public Label GetById(int id)
        {
            // The by-id query lacks the has-tracks filter, so a label with no tracks is still
            // found. The totals queries run only after the label is known to exist.
            var label = GetLabels(LabelDataAccessSql.GetById(), [new DatabaseParameter("@labelid", id)]).FirstOrDefault();
            if (label == null)
                return null;

            using (var connection = _dataAccessBase.GetConnection())
            using (DbDataReader reader = _dataAccessBase.ExecuteReader(LabelDataAccessSql.GetTotals(), [new DatabaseParameter("@labelid", id)], connection))
            {
                // When the reader returns no row, the totals keep the values a new Label starts
                // with.
                if (reader.Read())
                {
                    label.TotalTracks = _dataAccessBase.GetDbInteger(reader, 0);
                    label.TotalAlbums = _dataAccessBase.GetDbInteger(reader, 1);
                    label.ArtistCount = _dataAccessBase.GetDbInteger(reader, 2);
                    label.TotalLength = _dataAccessBase.GetDbInteger(reader, 3);
                }
            }

            using (var connection = _dataAccessBase.GetConnection())
            using (DbDataReader reader = _dataAccessBase.ExecuteReader(LabelDataAccessSql.GetUserTotals(),
                       [new DatabaseParameter("@labelid", id), new DatabaseParameter("@userid", _heliumUser.Id)], connection))
            {
                if (reader.Read())
                {
                    label.AverageRating = reader.IsDBNull(0) ? 0 : (int)Math.Round(Convert.ToDouble(reader.GetValue(0)));
                    label.FavouriteCount = _dataAccessBase.GetDbInteger(reader, 1);
                }
            }

            return label;
        }

        public IEnumerable<Label> GetSubLabels(int id)
        {
            // Sub-labels are matched on their parent id with no has-tracks filter, so sub-labels
            // without tracks are listed too.
            return GetLabels(LabelDataAccessSql.GetSubLabels(), [new DatabaseParameter("@labelid", id)]);
        }

        /// <summary>
        /// The upper-cased first letters of the labels that have tracks, in name order.
        /// </summary>
        public IEnumerable<string> GetLetters()
        {
            return GetAll().Select(l => l.Name.Substring(0, 1).ToUpperInvariant()).Distinct().ToList();
        }

        public IEnumerable<Label> GetByLetter(string letter)
        {
            // A trailing % turns the letter into a prefix pattern: "B" becomes "B%", which matches
            // names that start with B.
            return GetLabels(LabelDataAccessSql.GetByLetter(), [new DatabaseParameter("@letter", letter + "%")]);
        }

        /// <summary>
        /// The id of the label with that name, or -1 when there is none.
        /// </summary>
        public int GetLabelIdByName(string label)
        {
            var ids = _dataAccessBase.GetIdListByQuery(LabelDataAccessSql.GetLabelIdByName(), [new DatabaseParameter("@labelname", label)]);
            // When several labels share the name, the first id in the returned collection wins.
            return ids.Count > 0 ? ids.First() : -1;
        }

        /// <summary>
        /// The ordinals 0 to 12 follow the column order of LABEL_FIELDS, so adding or moving a
        /// column there shifts every index below.
        /// </summary>
        private List<Label> GetLabels(string query, List<DatabaseParameter> dbParameters)
        {
            var labels = new List<Label>();
            using (var connection = _dataAccessBase.GetConnection())
            using (DbDataReader reader = _dataAccessBase.ExecuteReader(query, dbParameters, connection))
            {
                while (reader.Read())
                {
                    labels.Add(new Label
                    {
                        Id = _dataAccessBase.GetDbInteger(reader, 0),
                        Name = _dataAccessBase.GetDbString(reader, 1),
                        Profile = _dataAccessBase.GetDbString(reader, 2),
                        LabelUrl = _dataAccessBase.GetDbString(reader, 3),
                        ContactInfo = _dataAccessBase.GetDbString(reader, 4),
                        ParentLabelId = _dataAccessBase.GetDbIntegerOrNull(reader, 5),
                        ParentLabelName = reader.IsDBNull(6) ? null : _dataAccessBase.GetDbString(reader, 6),
                        CountryId = _dataAccessBase.GetDbIntegerOrNull(reader, 7),
                        CountryName = reader.IsDBNull(8) ? null : _dataAccessBase.GetDbString(reader, 8),
                        Formed = _dataAccessBase.GetDbIntegerOrNull(reader, 9),
                        Disbanded = _dataAccessBase.GetDbIntegerOrNull(reader, 10),
                        LabelPicturePath = _dataAccessBase.GetDbString(reader, 11),
                        NumberOfTracks = _dataAccessBase.GetDbInteger(reader, 12)
                    });
                }
            }
            return labels;
        }
    }
}
