/*
 * Browses the folder tree. One action lists root folders; the other takes a path and returns its
 * sub-folders, its tracks and a breadcrumb built from that path, combined into one
 * FolderViewModel. Both actions log failures and return a bare 500.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Helium.Api.Utils.Helpers;

namespace Streamer.Api.Controllers.Api.v2
{
    public class FoldersController : ApiV2ControllerBase
    {
        private readonly IFolderService _folderService;
        private readonly ITrackService _trackService;
        private readonly IImLog _log;

        public FoldersController(IFolderService folderService, ITrackService trackService, IImLog log)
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
                var rootFolders = _folderService.GetRootFolders();

                return Ok(rootFolders);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get root folder.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// The same Path feeds three calls: folder lookup, track lookup and breadcrumb creation.
        /// The whole request also goes to GetByFolder, so its other fields reach the track query.
        /// </summary>
        [Route("bypath")]
        public IActionResult GetByPath(FolderRequest folderRequest)
        {
            try
            {
                var folders = _folderService.GetFoldersByPath(folderRequest.Path);

                var tracksViewModel = _trackService.GetByFolder(folderRequest.Path, folderRequest);

                // Only Tracks is taken from the track view model; its other members are not
                // included in the response.
                var folderViewModel = new FolderViewModel
                {
                    Breadcrumb = BreadcrumbCreator.Create(folderRequest.Path),
                    Tracks = tracksViewModel.Tracks,
                    Folders = folders
                };

                return Ok(folderViewModel);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get contents of path.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
