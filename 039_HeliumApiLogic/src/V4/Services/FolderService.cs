/*
 * Builds folder views for a path by combining subfolders from the folder data access, tracks from
 * the track service, and a breadcrumb made from the path string. The other two methods pass
 * straight through to the data access, so only GetFolderResponse uses the track service.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Helium.Api.Utils.Helpers;
using System.Collections.Generic;

namespace Helium.Api.Logic.V4.Services
{
    public class FolderService : IFolderService
    {
        public FolderService(IFolderDataAccess folderDataAccess, ITrackService trackService)
        {
            _folderDataAccess = folderDataAccess;
            _trackService = trackService;
        }

        public FolderViewModel GetFolderResponse(FolderRequest request)
        {
            List<Folder> folders = _folderDataAccess.GetFoldersByPath(request.Path);
            // The whole request goes along with the path so the track service can apply its own
            // paging or filtering. Only the Tracks list from its result is kept.
            TrackListViewModel tracks = _trackService.GetByFolder(request.Path, request);

            return new FolderViewModel
            {
                Breadcrumb = BreadcrumbCreator.Create(request.Path),
                Tracks = tracks.Tracks,
                Folders = folders
            };
        }

        public List<Folder> GetFoldersByPath(string path)
        {
            return _folderDataAccess.GetFoldersByPath(path);
        }

        public List<Folder> GetRootFolders()
        {
            return _folderDataAccess.GetRootFolders();
        }

        private IFolderDataAccess _folderDataAccess;
        private ITrackService _trackService;
    }
}
