/*
 * Wraps album collection data access; most methods pass straight through. GetByAlbum merges the
 * full collection list with the ids linked to one album into selectable entries, and SetByAlbum
 * replaces an album's links by deleting them all and then adding back each entry marked selected.
 */
#nullable enable
using Helium.Api.Models.V4;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using System.Linq;

namespace Helium.Api.Logic.V4.Services
{
    public class AlbumCollectionService : IAlbumCollectionService
    {
        private readonly IAlbumCollectionDataAccess _albumCollectionDataAccess;

        public AlbumCollectionService(IAlbumCollectionDataAccess albumCollectionDataAccess)
        {
            _albumCollectionDataAccess = albumCollectionDataAccess;
        }

        public IEnumerable<Models.Entities.AlbumCollection> GetAll()
        {
            return _albumCollectionDataAccess.GetAll();
        }

        public IEnumerable<SelectableAlbumCollection> GetByAlbum(int id)
        {
            // Every collection starts unselected; the loop below marks the ones linked to this
            // album.
            var list = _albumCollectionDataAccess.GetAll().Select(ac => new SelectableAlbumCollection
            {
                Id = ac.Id,
                Name = ac.Name
            }).ToList();

            foreach (var selectedAlbumCollection in _albumCollectionDataAccess.GetByAlbum(id).ToList())
            {
                // First throws if the album is linked to an id missing from GetAll. Example:
                // collections 1, 2 and 3 with the album linked to 2 gives three entries, only Id 2
                // selected.
                list.First(a => selectedAlbumCollection == a.Id).Selected = true;
            }

            return list;
        }

        public void SetByAlbum(AlbumCollectionsForAlbumRequest albumCollectionsForAlbumRequest)
        {
            // Links are cleared first, so a null Collections list removes every link, and entries
            // with Selected false are simply not re-added.
            _albumCollectionDataAccess.DeleteByAlbum(albumCollectionsForAlbumRequest.AlbumId);

            if (albumCollectionsForAlbumRequest.Collections != null)
            {
                foreach (var selectedAlbumCollection in albumCollectionsForAlbumRequest.Collections.Where(ac => ac.Selected))
                {
                    _albumCollectionDataAccess.AddByAlbum(albumCollectionsForAlbumRequest.AlbumId, selectedAlbumCollection.Id);
                }
            }
        }

        public void Update(AlbumCollectionRequest albumCollectionRequest)
        {
            _albumCollectionDataAccess.Update(albumCollectionRequest);
        }

        public void Add(string name)
        {
            _albumCollectionDataAccess.Add(name);
        }

        public void Delete(int id)
        {
            _albumCollectionDataAccess.Delete(id);
        }
    }
}
