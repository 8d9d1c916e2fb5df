/*
 * Declares database maintenance and inspection: connection testing with LastErrorMessage
 * alongside, root path update and removal, file listing, housekeeping, user listing, database
 * info, cleaning and year listing.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.ViewModels;
using ZalreLia.Abstractions.Models;

namespace Helium.Api.Models.Interfaces.Services;

public interface IDatabaseService
{
    DbStatusViewModel TestConnection();
    string LastErrorMessage { get; }
    void UpdateRootPath(RootPath rootPath);
    Task DeleteRootPathAsync(int folderId);
    HashSet<string> GetAllFiles();
    void HousekeepRootPaths();
    IEnumerable<TagUser> GetUsers();
    DbInfoViewModel GetDbInfo();
    void CleanDatabase();
    IEnumerable<int> GetYears();
}
