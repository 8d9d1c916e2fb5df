/*
 * Declares scanning of folders into the database with a cancellation token and progress reporting.
 * It also has a settable IsScanning flag and asynchronous root path adding.
 */
using Helium.Api.Models.Types.Progress;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IAddToDatabaseService
{
    Task ScanAndAddFiles(IEnumerable<string> folders, CancellationToken cancellationToken, IProgress<UpdateDbProgress> progress);

    bool IsScanning { get; set; }

    Task<int> AddRootPath(RootPath rootPath);
}
