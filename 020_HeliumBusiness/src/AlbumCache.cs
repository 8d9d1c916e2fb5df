using System.Collections.Generic;
using Helium.Models;

namespace Helium.Business
{
   public static class AlbumCache
   {
      /// <summary>
      /// Shared by the whole process with no locking; keyed by album id.
      /// </summary>
      public static Dictionary<int, HeliumAlbum> Albums = new Dictionary<int, HeliumAlbum>();
   }
}
