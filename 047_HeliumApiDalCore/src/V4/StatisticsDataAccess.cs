/*
 * Gathers library statistics as label-count or rating-count pairs, plus play timestamps for the
 * current user. Each public statistics method takes its SQL from StatisticsDataAccessSql and hands
 * it to one of two shared readers: GetGeneralStatisticsByQuery for string-labelled counts with no
 * parameters, and GetRatingStatisticsByQuery for integer ratings. The rating queries write the
 * user id into the SQL text, while GetPlayedLast30Days binds the user and dates as parameters.
 * Every method reads all rows into a list before returning, so the connection is already disposed
 * when the caller gets the result.
 */
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Interfaces.Data;
using Helium.Dal.Core.Abstractions.Interfaces;
using System;
using System.Collections.Generic;
using Streamer.Models.Api;
using Helium.Abstractions.Types;

namespace Helium.Api.Dal.Core.V4
{
	public class StatisticsDataAccess : IStatisticsDataAccess
	{
		/// <summary>
		/// Repository used for connections, query execution and column conversion.
		/// </summary>
		private readonly IRepositoryBase _dataAccess;
		private readonly IHeliumUser _heliumUser;

		public StatisticsDataAccess(IRepositoryBase repositoryBase, IHeliumUser heliumUser)
		{
			_dataAccess = repositoryBase;
			_heliumUser = heliumUser;
		}

		public IEnumerable<Tuple<string, int>> GetReleasesByReleaseYear()
		{
			var query = StatisticsDataAccessSql.GetReleasesByReleaseYear();
			// No user id is supplied to these general statistics queries, since the shared reader
			// runs them without parameters.
			return GetGeneralStatisticsByQuery(query);
		}

		public IEnumerable<Tuple<string, int>> GetTracksByRecordingYear()
		{
			var query = StatisticsDataAccessSql.GetTracksByRecordingYear();
			return GetGeneralStatisticsByQuery(query);
		}

		public IEnumerable<Tuple<string, int>> GetTopArtists()
		{
			var query = StatisticsDataAccessSql.GetTopArtists();
			return GetGeneralStatisticsByQuery(query);
		}

		public IEnumerable<Tuple<string, int>> GetTopGenres()
		{
			var query = StatisticsDataAccessSql.GetTopGenres();
			return GetGeneralStatisticsByQuery(query);
		}

		public IEnumerable<Tuple<string, int>> GetTopLabels()
		{
			var query = StatisticsDataAccessSql.GetTopLabels();
			return GetGeneralStatisticsByQuery(query);
		}

		public IEnumerable<Tuple<string, int>> GetReleaseTypes()
		{
			var query = StatisticsDataAccessSql.GetReleaseTypes();
			return GetGeneralStatisticsByQuery(query);
		}

		public IEnumerable<Tuple<string, int>> GetFileTypes()
		{
			var query = StatisticsDataAccessSql.GetFileTypes();
			return GetGeneralStatisticsByQuery(query);
		}

		public IEnumerable<Tuple<int, int>> GetTrackRatings()
		{
			// Every "@userid" in the SQL text is replaced with the user's id, so Id 42 turns
			// "@userid" into "42"; that is why an empty parameter list is passed.
			var query = StatisticsDataAccessSql.GetTrackRatings().Replace("@userid", _heliumUser.Id.ToString());
			return GetRatingStatisticsByQuery(query, new List<DatabaseParameter>());
		}

		public IEnumerable<Tuple<int, int>> GetAlbumRatings()
		{
			var query = StatisticsDataAccessSql.GetAlbumRatings().Replace("@userid", _heliumUser.Id.ToString());
			return GetRatingStatisticsByQuery(query, new List<DatabaseParameter>());
		}

		public IEnumerable<Tuple<int, int>> GetArtistRatings()
		{
			var query = StatisticsDataAccessSql.GetArtistRatings().Replace("@userid", _heliumUser.Id.ToString());
			return GetRatingStatisticsByQuery(query, new List<DatabaseParameter>());
		}



		/// <summary>
		/// When the current user played anything between the two dates, one entry per play.
		/// </summary>
		public IEnumerable<DateTime> GetPlayedLast30Days(DateTime startDate, DateTime endDate)
		{
			// The query comes from the non-V4 sql namespace, and the window is exactly startDate
			// to endDate as given, whatever the span.
			var query = Helium.Api.Dal.Core.sql.StatisticsDataAccessSql.GetPlayedLast30Days();
			var dbParameters = new List<DatabaseParameter>
			{
				new DatabaseParameter("@userid", _heliumUser.Id),
				new DatabaseParameter("@startdate", startDate),
				new DatabaseParameter("@enddate", endDate)
			};
			var dates = new List<DateTime>();
			using (IConnection conn = _dataAccess.GetConnection())
			using (var reader = _dataAccess.ExecuteReaderWithParams(query, conn, dbParameters))
			{
				// The reader is disposed by the using block rather than closed in a finally; NULL
				// values are skipped and the rest are converted with Convert.ToDateTime, one entry
				// per remaining row.
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						dates.Add(Convert.ToDateTime(reader.GetValue(0)));
				}
			}
			return dates;
		}

		/// <summary>
		/// Expects column 0 to hold the label and column 1 the count; a null reader yields an empty
		/// list.
		/// </summary>
		private List<Tuple<string, int>> GetGeneralStatisticsByQuery(string query)
		{
			var returnItems = new List<Tuple<string, int>>();

			using (IConnection conn = _dataAccess.GetConnection())
			{
				var reader = _dataAccess.ExecuteReader(query, conn);
				if (reader != null)
				{
					try
					{
						while (reader.Read())
						{
							var item = _dataAccess.GetDbString(reader, 0);
							var count = _dataAccess.GetDbInteger(reader, 1);

							returnItems.Add(new Tuple<string, int>(item, count));
						}
					}
					finally
					{
						// Closes the reader even if a conversion throws, before the connection is
						// disposed.
						reader.Close();
					}
				}
			}

			return returnItems;
		}

		/// <summary>
		/// Same loop as the general reader, but with an integer rating in column 0 and the given
		/// parameters bound to the query.
		/// </summary>
		private List<Tuple<int, int>> GetRatingStatisticsByQuery(string query, List<DatabaseParameter> dbParameters)
		{
			var returnItems = new List<Tuple<int, int>>();

			using (IConnection conn = _dataAccess.GetConnection())
			{
				var reader = _dataAccess.ExecuteReaderWithParams(query, conn, dbParameters);
				if (reader != null)
				{
					try
					{
						while (reader.Read())
						{
							var rating = _dataAccess.GetDbInteger(reader, 0);
							var count = _dataAccess.GetDbInteger(reader, 1);

							returnItems.Add(new Tuple<int, int>(rating, count));
						}
					}
					finally
					{
						reader.Close();
					}
				}
			}

			return returnItems;
		}
	}
}
