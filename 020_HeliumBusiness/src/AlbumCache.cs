using System.Collections.Generic;
using Helium.App.Dal.Caches;
using Helium.App.Dal.Interfaces;
using Helium.Models;

namespace Helium.Business
{
   public static class AlbumCache
   {
      /// <summary>
      /// The desktop's album cache (049); the album view business hands in the one it uses.
      /// </summary>
      public static IHeliumAlbumCache Cache { get; set; } = new HeliumAlbumCache();

      /// <summary>
      /// Shared by the whole process; keyed by album id.
      /// </summary>
      public static IDictionary<int, HeliumAlbum> Albums => Cache.Data;
   }
}
