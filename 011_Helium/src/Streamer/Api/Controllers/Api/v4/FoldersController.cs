/*
 * Browses folders. One route returns the root folders. The other returns, for a given path, its
 * subfolders, its tracks and a breadcrumb, combined into one FolderViewModel. Both catch any
 * exception, log it and return a bare 500.
 */
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Entities.Request;
using Streamer.Models.Interfaces.Services;
using Streamer.Models.ViewModels;
using Streamer.Utils.Helpers;
using System;

namespace Streamer.Api.Controllers.Api.v4
{
    public class FoldersController : ApiV4ControllerBase
    {
        private readonly IFolderService _folderService;
        private readonly ITrackService _trackService;
        private readonly ILog _log;

        public FoldersController(IFolderService folderService,
            ITrackService trackService,
            ILog log)
        {
            _folderService = folderService;
            _trackService = trackService;
            _log = log;
        }

        [Route("root")]
        public IActionResult GetRoot()
        {
            try
            {
                var folders = _folderService.GetRootFolders();
                return Ok(folders);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get root folder.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The path segment and any other request values are bound into FolderRequest, and its Path
        /// drives all three lookups below.
        /// </summary>
        [Route("bypath/{path}")]
        public IActionResult GetByPath(FolderRequest folderRequest)
        {
            try
            {
                // The same path goes to the folder service for subfolders and to the track service
                // for the tracks directly inside it.
                var folders = _folderService.GetFoldersByPath(folderRequest.Path);
                var tracks = _trackService.GetByFolder(folderRequest.Path);

                // Only the Tracks list is taken from the track result. The breadcrumb is built
                // from the path string alone, separately from both service calls.
                var response = new FolderViewModel
                {
                    Breadcrumb = BreadcrumbCreator.Create(folderRequest.Path),
                    Tracks = tracks.Tracks,
                    Folders = folders
                };

                return Ok(response);
            }

            catch (Exception ex)
            {
                _log.Error("Unable to get contents of path.", ex);
                return StatusCode(500);
            }
        }

    }
}
