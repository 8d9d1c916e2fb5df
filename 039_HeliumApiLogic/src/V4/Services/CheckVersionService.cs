/*
 * Tells the caller whether a newer version of a product exists. It fetches the current version
 * from a remote endpoint and compares it with the version the caller sent. The synchronous method
 * does the work, and the explicit implementation of the other interface only wraps its result in a
 * completed task, so that call still blocks. Any failure is logged and then rethrown to the
 * caller.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.Api.Logic.V4.Helpers;
using Helium.Api.Models;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;
using Helium.Api.Logic.Services;
using Helium.Api.Models.V4.Interfaces.Services;

namespace Helium.Api.Logic.V4.Services;

public class CheckVersionService(IImLog logger) : ICheckVersionService, Helium.Api.Models.Interfaces.Services.ICheckVersionService
{
    /// <summary>
    /// The current interface is asynchronous; the check itself is the same.
    /// </summary>
    Task<VersionResponse> Helium.Api.Models.Interfaces.Services.ICheckVersionService.CheckForNewVersion(VersionRequest versionRequest)
        => Task.FromResult(CheckForNewVersion(versionRequest));

    #region Fields

    private readonly IImLog _logger = logger;

    #endregion

    #region Public methods

    public VersionResponse CheckForNewVersion(VersionRequest versionRequest)
    {
	    try
	    {
		    var ws = new WebService();

            var requestUrl = $"api/checkversion?productKey={versionRequest.ProductKey}&versionState={versionRequest.VersionStateKey}";
		    // Blocking on Result means a failed request reaches the catch as an AggregateException
		    // that wraps the original error.
		    var response = ws.Get<VersionResponse>(requestUrl).Result;
		    // HasUpdate is true only for NewerAvailable, so an equal or older remote version gives
		    // false.
		    var hasUpdate = VersionHelper.Compare(versionRequest.Version, response.CurrentVersion) == VersionState.NewerAvailable;

		    return new VersionResponse
		    {
			    CurrentVersion = response.CurrentVersion,
			    VersionDisplay = response.VersionDisplay,
			    DownloadUrl = response.DownloadUrl,
			    HasUpdate = hasUpdate,
			    LatestNewsText = response.LatestNewsText,
			    NewsUrl = response.NewsUrl
		    };
	    }
	    catch (Exception ex)
	    {
		    _logger.Error("Unable to check for new version.", ex, false);
		    // A bare throw keeps the original stack trace after the error has been logged.
		    throw;
	    }
    }

    #endregion
}
