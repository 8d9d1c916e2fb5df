/*
 * Runs a library scan when a signed-in SignalR client asks for one. It works out which root
 * folders to scan and hands them to the add-to-database service, along with a progress reporter
 * that broadcasts to every connected client. When the scan ends it broadcasts fresh database info.
 * A scanning flag on the service makes any call that arrives while a scan is running return at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace Helium.Api.Common.Hubs
{
    /// <summary>
    /// Only authenticated connections may invoke this hub, and each invocation gets a new hub
    /// instance, so scan state lives in the injected service rather than in hub fields.
    /// </summary>
    [Authorize]
    public class AddToDatabaseHub : Hub
    {
        private readonly IAddToDatabaseService _addToDatabaseService;
        private readonly IGeneralDataAccess _databaseRepository;
        private readonly IImLog _log;

        public AddToDatabaseHub(
            IAddToDatabaseService addToDatabaseService,
            IGeneralDataAccess databaseRepository,
            IImLog log)
        {
            _addToDatabaseService = addToDatabaseService;
            _databaseRepository = databaseRepository;
            _log = log;
        }

        /// <summary>
        /// A null rootFolder scans every stored root path marked AutoSync. Any other value,
        /// including an empty string, is scanned on its own without checking that flag.
        /// </summary>
        public async Task AddOrUpdate(string rootFolder = null)
        {
            _log.Info("AddToDatabaseHub::AddOrUpdate() was called.");
            if (_addToDatabaseService.IsScanning)
            {
                _log.Info("Already scanning. Returning.");
                return;
            }

            try
            {
                // Set before any work so that later callers hit the early return above. It is
                // cleared after the catch, so a failed scan also leaves it false.
                _addToDatabaseService.IsScanning = true;
                var rootFolders = new List<string>();


                // Progress is reported after AddOrUpdate has returned and the hub is disposed, so the
                // callback sends through the clients taken here, not through the hub's Clients.
                var clients = Clients.All;
                // Progress<T> posts each report asynchronously instead of running it inline, so
                // messages may reach clients out of order or after ScanAndAddFiles has completed.
                IProgress<Api.Models.Types.Progress.UpdateDbProgress> updateDbProgress = new Progress<Api.Models.Types.Progress.UpdateDbProgress>(async progress =>
                {
                    await clients.SendAsync(method: "ProgressChanged", progress);
                    _log.Info($"Updating progress. Description: {progress.Description}, TotalProgress: {progress.TotalProgress}");
                });

                // Runs the synchronous repository query off the calling thread; rootFolders is
                // reassigned inside the lambda and read only after the await.
                await Task.Run(() =>
                {
                    if (rootFolder == null)
                    {
                        rootFolders = _databaseRepository.GetRootPaths()
                            .Where(p => p.AutoSync)
                            .Select(p => p.Path)
                            .ToList();
                    }
                    else
                    {
                        rootFolders.Add(rootFolder);
                    }
                });

                _log.Info("Resolved root folders for scan: " + string.Join(", ", rootFolders));
                _log.Info("Calling ScanAndAddFiles");
                // Awaited, so the final report and the database info below are sent only after the
                // scan returns.
                await _addToDatabaseService.ScanAndAddFiles(rootFolders, default, updateDbProgress);
                // A final report with Finished set tells clients the scan is over.
                updateDbProgress.Report(new Api.Models.Types.Progress.UpdateDbProgress { Finished = true });

                var dbInfo = _databaseRepository.GetDbInfo();

                // This goes through the hub's own Clients directly, because the hub is still alive
                // while this awaited call runs.
                await Clients.All.SendAsync(method: "DbInfoChanged", dbInfo);
                _log.Info("ScanAndAddFiles returned.");
            }
            catch (System.Exception e)
            {
                // The exception is logged and swallowed, so the client's invocation completes
                // normally with no error returned.
                _log.Error("Failure in AddOrUpdate", e, false);
            }

            _addToDatabaseService.IsScanning = false;
        }
    }
}
