/*
 * Supplies chart data as pairs. Releases and tracks are counted per year, and top artists, genres
 * and labels, release types and file types are counted by name. Track, album and artist ratings
 * come as int-keyed pairs, and play timestamps are returned between two given dates.
 */
using System;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface IStatisticsDataAccess
{
	IEnumerable<Tuple<string, int>> GetReleasesByReleaseYear();

	IEnumerable<Tuple<string, int>> GetTracksByRecordingYear();

	IEnumerable<Tuple<string, int>> GetTopArtists();

	IEnumerable<Tuple<string, int>> GetTopGenres();

	IEnumerable<Tuple<string, int>> GetTopLabels();

	IEnumerable<Tuple<string, int>> GetReleaseTypes();

	IEnumerable<Tuple<string, int>> GetFileTypes();

	IEnumerable<Tuple<int, int>> GetTrackRatings();

	IEnumerable<Tuple<int, int>> GetAlbumRatings();

	IEnumerable<Tuple<int, int>> GetArtistRatings();

	IEnumerable<DateTime> GetPlayedLast30Days(DateTime startDate, DateTime endDate);
}
