/*
 * Holds a process-wide, mutable set of integer ids in one static field.
 */
using System.Collections.Generic;

namespace Helium.Business
{
   public static class AlbumReviewCache
   {
      public static HashSet<int> AlbumReviews = new HashSet<int>();
   }
}
