/*
 * Serves folder browsing under api/v2/folders, through two synchronous calls to the folder service
 * inside the base ExecuteAction wrapper. One action returns the root folders, and the other
 * returns the folder response the service builds from a FolderRequest.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Common.Controllers.v2.Base;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2/folders")]
public class FoldersController : ApiV2ControllerBase
{
    private readonly IFolderService _folderService;

    public FoldersController(IFolderService folderService, IImLog log)
        : base(log)
    {
        _folderService = folderService;
    }

    [Route("root")]
    public IActionResult GetRoot()
    {
        return ExecuteAction(() =>
        {
            var result = _folderService.GetRootFolders();
            return Ok(result);
        });
    }

    [Route("bypath")]
    public IActionResult GetByPath(FolderRequest request)
    {
        return ExecuteAction(() =>
        {
            var result = _folderService.GetFolderResponse(request);
            return Ok(result);
        });
    }
}
