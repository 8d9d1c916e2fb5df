/*
 * Describes one folder view: its breadcrumb trail, subfolders, tracks and paging.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Utils.Models;

namespace Helium.Api.Models.ViewModels
{
    public class FolderViewModel
    {
        public Breadcrumb Breadcrumb { get; set; }
        public IEnumerable<Folder> Folders { get; set; }
        /// <summary>
        /// Starts as a new Pagination; the other properties stay null until set.
        /// </summary>
        public Pagination Pagination { get; set; } = new();
        public IEnumerable<TrackViewModel> Tracks { get; set; }
    }
}
