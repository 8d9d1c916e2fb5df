/*
 * Holds one audio file's details as it is added: its detail and album ids, tag texts with sort
 * orders, paths, a CD flag and the owning album's Guid.
 */
namespace Helium.Dal.Core.Helpers
{
  public class AddFileItem
  {
    public int DetailId { get; set; }
    public int AlbumId { get; set; }
    public string Filename { get; set; }
    public string Album { get; set; }
    public string Artist { get; set; }
    public string AlbumArtist { get; set; }
    public string ArtistSortOrder { get; set; }
    public string AlbumArtistSortOrder { get; set; }
    public string AlbumSubtitle { get; set; }
    public string Path { get; set; }
    public string ShortPath { get; set; }
    public bool IsCdPath { get; set; }
    
    public System.Guid AlbumGuid { get; set; }
  }
}
