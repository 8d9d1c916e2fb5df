/*
 * Covers database-wide tasks. These include testing the connection, listing SQL Server or MySQL
 * databases, users, counts and statistics, the set of all files, root path management, cleanup,
 * texts and metadata value lists. TestConnection reports only a bool, and LastErrorMessage is a
 * separate settable string for error text.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Dto;
using Helium.Api.Models.ViewModels;
using ZalreLia.Abstractions.Models;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface IGeneralDataAccess
{
    bool TestConnection();

    IEnumerable<string> GetSqlServerDatabases();

    IEnumerable<string> GetMySqlDatabases();

    string? LastErrorMessage { get; set; }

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
    /// Returns a HashSet, so checking whether a given file name is present is a hash lookup rather
    /// than a scan.
    /// </summary>
    HashSet<string> GetAllFiles();

    IEnumerable<RootPath> GetRootPaths();

    int AddRootPath(RootPath rootPath);

    void UpdateRootPath(RootPath rootPath);

    void DeleteRootPath(int folderId);

    void CleanDatabase();

	IDictionary<string, string> GetTexts();

	/// <summary>
	/// These lists supply the values for browsing by year, release type, series, initial key and
	/// temperature.
	/// </summary>
	IEnumerable<int> GetYears();
	IEnumerable<int> GetReleaseTypes();
	IEnumerable<string> GetSeries();
	IEnumerable<string> GetInitialKeys();
	IEnumerable<int> GetTemperatures();

	IEnumerable<int> GetYearsForTemperature(int temperature);

	void PopulateMetaDataConstraints();

	/// <summary>
	/// Creates the sync journal table when the database lacks it.
	/// </summary>
	void EnsureSyncJournalTable();
}
