/*
 * Scans folders and adds their files to the database, with cancellation and progress reports, and
 * adds root paths. IsScanning is a settable flag alongside these calls.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Types.Progress;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces.Services;

public interface IAddToDatabaseService
{
	Task ScanAndAddFiles(IEnumerable<string> folders, CancellationToken cancellationToken, IProgress<UpdateDbProgress> progress);

	bool IsScanning { get; set; }

	Task<int> AddRootPath(RootPath rootPath);
}
