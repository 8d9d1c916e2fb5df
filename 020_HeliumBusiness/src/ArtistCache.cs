using Helium.App.Models.Types;
using System.Collections.Generic;

namespace Helium.Business
{
  /// <summary>
  /// Static process-wide store; plain Dictionary offers no locking across threads.
  /// </summary>
  public static class ArtistCache
  {
    /// <summary>
    /// Readonly fixes the instance only; entries can still be added or removed.
    /// </summary>
    public static readonly Dictionary<int, HeliumArtist> Artists = new Dictionary<int, HeliumArtist>();
    public static Dictionary<int, List<HeliumArtistDetailItem>> ArtistDetailMappings = new Dictionary<int, List<HeliumArtistDetailItem>>();
  }
}
