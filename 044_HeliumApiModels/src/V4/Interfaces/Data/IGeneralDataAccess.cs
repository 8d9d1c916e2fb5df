/*
 * Declares database-wide operations. These cover testing the connection, listing SQL Server and
 * MySQL databases, users, counts and statistics, the full file set, root path maintenance,
 * cleanup, texts and years. LastErrorMessage is settable here, while IDatabaseService exposes it
 * read-only.
 */
using Helium.Api.Models.Dto;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.ViewModels;
using ZalreLia.Abstractions.Models;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IGeneralDataAccess
{
    bool TestConnection();

    IEnumerable<string> GetSqlServerDatabases();

    IEnumerable<string> GetMySqlDatabases();

    string LastErrorMessage { get; set; }

    IEnumerable<TagUser> GetUsers();

    int GetDefaultUserId();

    DbInfoViewModel GetDbInfo();

    GeneralStatisticsDto GetGeneralStatistics();

    int GetReleasesCount();

    int GetArtistsCount();

    int GetTrackCount();

    int GetGenreCount();

    int GetLabelsCount();

    int GetTotalPlaytimeSeconds();

    /// <summary>
    /// Returns a HashSet, so each file string appears at most once.
    /// </summary>
    HashSet<string> GetAllFiles();

    IEnumerable<RootPath> GetRootPaths();

    int AddRootPath(RootPath rootPath);

    void UpdateRootPath(RootPath rootPath);

    void DeleteRootPath(int folderId);

    void CleanDatabase();

    IDictionary<string, string> GetTexts();

    IEnumerable<int> GetYears();
}
