/*
 * Holds one album's data as it is added: identifiers, artist and path, state, picture source and a
 * delete flag.
 */
using System;

namespace Helium.Dal.Core.Helpers
{
  public class AddAlbumItem
  {
    public AddAlbumItem()
    {
      // Each new instance gets a fresh random AlbumGuid, so two items never share one unless it is
      // set afterwards.
      AlbumGuid = Guid.NewGuid();
    }

    public int AlbumId { get; set; }
    public string AlbumName { get; set; }
    public string AlbumArtist { get; set; }
    public string AlbumPath { get; set; }
    public AlbumState AlbumState { get; set; }
    public Guid AlbumGuid { get; set; }
    public bool DeleteItem { get; set; }
    public string NewPath { get; set; }
    public DateTime AddedDate { get; set; }
    public string LocatedPicture { get; set; }
    public bool PictureFromTags { get; set; }
  }
}
