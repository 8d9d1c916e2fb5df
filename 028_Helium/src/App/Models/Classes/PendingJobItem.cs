using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Models.Classes
{
    /// <summary>
    /// A tag write waiting in the pending job queue: the file, the kind of job, the new rating or
    /// play count, and the cached tag data to write. A locked job is being processed.
    /// </summary>
    public class PendingJobItem
    {
        public HeliumTrack Track { get; set; }
        public PendingJobTypes PendingJobType { get; set; }
        public int NewValue { get; set; }
        /// <summary>
        /// The analysed tempo or temperature, the key, and the play counter an analysis job writes.
        /// </summary>
        public float NewFloatValue { get; set; }
        public string NewStringValue { get; set; }
        public int PlayCounter { get; set; }
        public string Filename { get; set; }
        public string Cache { get; set; }
        public string CacheId3V1 { get; set; }
        public bool IsLocked { get; set; }
    }
}
