using Helium.App.Dal.Caches;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;
using System.Collections.Generic;

namespace Helium.Business
{
  public static class ArtistCache
  {
    /// <summary>
    /// The desktop's artist cache (049); the artist view business hands in the one it uses.
    /// </summary>
    public static IHeliumArtistCache Cache { get; set; } = new HeliumArtistCache();

    public static IDictionary<int, HeliumArtist> Artists => Cache.Data;
    public static IDictionary<int, List<HeliumArtistDetailItem>> ArtistDetailMappings => Cache.ArtistDetailMappings;
  }
}
