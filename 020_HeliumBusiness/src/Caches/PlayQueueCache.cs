/*
 * Keeps a shared static play queue: a track list, an active position, and Reindex to renumber
 * tracks after the list changes.
 */
using Helium.App.Models.Types;
using System.Collections.Generic;


namespace Helium.Business.Caches
{
    public static class PlayQueueCache
    {
        public static List<HeliumTrack> Tracks = new List<HeliumTrack>();

        private static int activeIndex = 0;
        public static int ActiveIndex
        {
            get { return activeIndex; }
            // Stored as given; Reindex does not move it when tracks shift.
            set
            {
                activeIndex = value;
            }
        }

        /// <summary>
        /// Sets Index and PlayQueueIndex to list position, so the third track gets 2.
        /// </summary>
        public static void Reindex()
        {
            for (var i = 0; i < Tracks.Count; i++)
            {
                Tracks[i].Index = i;
                Tracks[i].PlayQueueIndex = i;
            }
        }
    }
}
