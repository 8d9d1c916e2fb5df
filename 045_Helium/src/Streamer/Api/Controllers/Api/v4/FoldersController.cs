/*
 * Serves folder browsing. The root endpoint returns the folder service's root folders. The by-path
 * endpoint combines the subfolders, the tracks in that folder and a breadcrumb built from the same
 * path into one view model. Both endpoints log any exception and answer with a bare 500, so
 * callers never see error details.
 */
using System;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.ViewModels;
using Helium.Api.Utils.Helpers;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class FoldersController : ApiV4ControllerBase
    {
        private readonly IFolderService _folderService;
        private readonly ITrackService _trackService;
        private readonly IImLog _log;

        public FoldersController(IFolderService folderService, ITrackService trackService, IImLog log, IStreamerConfiguration config) : base(config)
        {
            _folderService = folderService;
            _trackService = trackService;
            _log = log;
            Category = "Folders";
        }
        
        [Route("root")]
        public IActionResult GetRoot()
        {
            try
            {
                AddToLog("GetRoot");
                
                var folders = _folderService.GetRootFolders();
                return Ok(folders);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get root folder.", e);
                return StatusCode(500);
            }
        }
        
        /// <summary>
        /// Path is bound into FolderRequest from the route. The whole request object is also passed
        /// to the track service alongside the path, so every field bound into it reaches that call.
        /// </summary>
        [Route("bypath/{path}")]
        public IActionResult GetByPath(FolderRequest folderRequest)
        {
            try
            {
                AddToLog($"GetByPath {folderRequest.Path}");
                
                var folders = _folderService.GetFoldersByPath(folderRequest.Path);
                // Only the Tracks collection of the track service's result is kept in the view
                // model.
                var tracks = _trackService.GetByFolder(folderRequest.Path, folderRequest);

                var viewModel = new FolderViewModel
                {
                    Breadcrumb = BreadcrumbCreator.Create(folderRequest.Path),
                    Tracks = tracks.Tracks,
                    Folders = folders
                };
                return Ok(viewModel);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get contents of path.", e);
                return StatusCode(500);
            }
        }
    }
}
