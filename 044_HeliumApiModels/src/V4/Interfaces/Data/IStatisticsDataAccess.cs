/*
 * Declares statistics queries that return pairs. Years, artists, genres, labels, release types and
 * file types come back as string-keyed integer pairs. Track, album and artist ratings come back as
 * integer-keyed pairs.
 */
namespace Helium.Api.Models.V4.Interfaces.Data;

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
}
