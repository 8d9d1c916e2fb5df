/*
 * Folder browsing result holding the breadcrumb for the current location, its subfolders and a
 * list of tracks.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Utils.Models;

namespace Helium.Api.Models.V4.ViewModels
{
    public class FolderViewModel
    {
        public Breadcrumb Breadcrumb { get; set; }

        public IEnumerable<Folder> Folders { get; set; }

        public IEnumerable<TrackViewModel> Tracks { get; set; }
    }
}
