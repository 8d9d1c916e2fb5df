/*
 * Declares database maintenance for the API. It covers connection status, a read-only last error,
 * root path update, asynchronous root path deletion, housekeeping, files, users, database info,
 * cleanup and years.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.ViewModels;
using ZalreLia.Abstractions.Models;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IDatabaseService
{
    DbStatusViewModel TestConnection();

    string? LastErrorMessage { get; }

    void UpdateRootPath(RootPath rootPath);

    Task DeleteRootPathAsync(int folderId);

    HashSet<string> GetAllFiles();

    void HousekeepRootPaths();

    IEnumerable<TagUser> GetUsers();

    DbInfoViewModel GetDbInfo();

    void CleanDatabase();

    IEnumerable<int> GetYears();
}
