/*
 * Converts tracks into an IMFileList through AddItem with duplicate checking, so a filename that
 * repeats, ignoring case, is kept only once.
 */
using Helium.App.Models.Types;
using System.Collections.Generic;

namespace Helium.App.Models.Helpers
{
    public static class IMFileListExtensions
    {
        public static IMFileList ToIMFileList(this List<HeliumTrack> tracks)
        {
            var list = new IMFileList();

            foreach (HeliumTrack t in tracks)
            {
                // Uses the parent detail id when it is positive, otherwise the track's own detail
                // id.
                var id = t.ParentDetailId > 0 ? t.ParentDetailId : t.DetailId;
                list.AddItem(t.FullFilename, id, true);
            }

            return list;
        }
    }
}
