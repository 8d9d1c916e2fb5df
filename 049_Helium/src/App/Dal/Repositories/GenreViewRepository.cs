/*
 * Reads genre rows and manages genre styles through SQL statements run on the shared connection of
 * the repository base. The genre queries skip empty names and sort by name. The filtered query
 * builds its FROM clause with FromGenerator and adds the global filter from HeliumGlobal. Style
 * methods insert, rename or delete rows in tblGenreStyles and set genre_style_id on tblGenres
 * rows.
 */
using Helium.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Dal.Core.Repositories.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FromGenerator;
using Helium.Dal;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;
using Helium.Models;
using Helium.App.Models;

namespace Helium.App.Dal.Repositories
{
    public partial class GenreViewRepository : RepositoryBase, IGenreViewDal
    {
        internal class SqlConstants
        {
            public const string SQL_GET_GENRES = "SELECT tblGenres.Genre_id, tblGenres.genreName FROM tblGenres WHERE tblGenres.GenreName <> '' ORDER BY tblGenres.GenreName";
        }

        public GenreViewRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging)
            : base(connection, log, extendedLogging)
        {
            // Tags later log entries from this logger with the repository's class name.
            log.SetClassName("GenreViewRepository");
        }

        public IEnumerable<HeliumGenre> GetGenres
        {
            get
            {
                // Column 0 is the id and column 1 is the name, matching the reader indexes below.
                string sql = @"SELECT tblGenres.Genre_id, tblGenres.genreName FROM tblGenres WHERE tblGenres.GenreName <> '' ORDER BY tblGenres.GenreName";
                var result = new List<HeliumGenre>();

                // Disposing the reader closes it even if reading throws partway through the rows.
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        result.Add(new HeliumGenre()
                        {
                            Genre = reader.GetDbString(1),
                            Id = reader.GetDbInt(0)
                        });
                    }
                }

                return result;
            }
        }

        public HashSet<int> GetFilteredGenres(string filter)
        {
            string sql = SqlConstants.SQL_GET_GENRES;
            // The global filter is added to the base statement so the FROM clause is built from
            // SQL that includes the filter.
            sql += " " + HeliumGlobal.Instance.GlobalFilter;
            FromGenerator.FromGenerator fromGenerator = new FromGenerator.FromGenerator(Log, false);
            var from = fromGenerator.GenerateFrom(sql, "");

            StringBuilder action = new StringBuilder();
            // DISTINCT keeps each genre once if the generated joins repeat its row.
            action.AppendLine("SELECT DISTINCT tblGenres.Genre_id, tblGenres.genreName ");
            action.AppendLine(@"FROM ");
            action.AppendLine(from);
            action.AppendLine("WHERE (tblGenres.GenreName <> '') ");
            // The filter is added only when it is set; otherwise only empty names are excluded.
            if (!String.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                action.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            action.AppendLine("ORDER BY tblGenres.GenreName");

            sql = action.ToString();

            var result = new HashSet<int>();
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    // Only ids are collected, so the HashSet holds each genre id once.
                    result.Add(reader.GetDbInt(0));
                }
            }

            return result;
        }

        public int CreateStyle(string styleName)
        {
            var sql = string.Format("INSERT INTO tblGenreStyles (genre_style_name) VALUES ({0})", styleName.QuotedArg());
            ExecuteNonQuery(sql);
            // The new id is read back by matching the name, and -1 is passed as the fallback when
            // no value comes back.
            sql = string.Format("SELECT genre_style_id FROM tblGenreStyles WHERE genre_style_name={0}", styleName.QuotedArg());
            return ExecuteScalarAsInt(sql, -1);
        }

        public void DeleteStyle(HeliumStyle style)
        {
            var id = style.Id;
            // Genres are unlinked first so that no tblGenres row still points at the style once it
            // is deleted.
            var sql = string.Format("UPDATE tblGenres SET genre_style_id = NULL WHERE genre_style_id = {0}", id);
            ExecuteNonQuery(sql);
            sql = string.Format("DELETE FROM tblGenreStyles WHERE genre_style_id={0}", id);
            ExecuteNonQuery(sql);
        }

        public void RenameStyle(string newName, int id)
        {
            var sql = string.Format("UPDATE tblGenreStyles SET genre_style_name={0} WHERE genre_style_id={1}", newName.QuotedArg(), id);
            ExecuteNonQuery(sql);
        }

        public void MoveGenresToStyle(List<int> genres, int styleId)
        {
            string styleArg = " {0} ";
            // A style id of 0 clears the link: styleArg becomes " = NULL ", while 5 gives " = 5 ".
            if (styleId == 0)
                styleArg = string.Format(styleArg, "= NULL");
            else
                styleArg = string.Format(styleArg, "= " + styleId.ToString());

            // Runs one UPDATE per genre id; an empty list runs nothing.
            foreach (var g in genres)
            {
                var sql = string.Format("UPDATE tblGenres SET genre_style_id {0} WHERE genre_id={1}", styleArg, g);
                ExecuteNonQuery(sql);
            }
        }
    }
}
