/*
 * Queues tag-writing jobs for analysis results and later applies each job's value to an audio
 * file. Both enqueue methods first look for a waiting job of the same type and file name. They
 * reuse it, or add a new one to the shared _pendingJobItems list, and then store the value on it.
 * SetAnalysisValue reads the job type to pick which tag setter receives that value.
 */
using System.Globalization;
using System.Linq;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using ZalreLia;

namespace Helium.App.Models.Classes
{
    /// <summary>
    /// Jobs that write audio analysis results (tempo, temperature, key) into a file's tags. One job of a kind is kept
    /// per file: a newer value replaces a waiting one.
    /// </summary>
    public partial class BasePendingJobQueue
    {
        public void EnqueueJobItem(PendingJobTypes jobType, HeliumTrack track, float newValue, string filename, string cache, string cacheId3V1, int playCounter)
        {
            // When a waiting job is reused, only the value and play counter change; its track and
            // cache strings stay as they were on the first enqueue.
            var job = WaitingJob(jobType, filename) ?? AddJob(jobType, track, filename, cache, cacheId3V1);
            job.NewFloatValue = newValue;
            job.PlayCounter = playCounter;
        }

        public void EnqueueJobItemString(PendingJobTypes jobType, HeliumTrack track, string newValue, string filename, string cache = "", string cacheId3V1 = "")
        {
            var job = WaitingJob(jobType, filename) ?? AddJob(jobType, track, filename, cache, cacheId3V1);
            job.NewStringValue = newValue;
        }

        /// <summary>
        /// File names match ignoring case under invariant rules. Locked jobs are passed over, so
        /// enqueuing for a file whose job is locked adds a second job beside it.
        /// </summary>
        private PendingJobItem WaitingJob(PendingJobTypes jobType, string filename) =>
            _pendingJobItems.FirstOrDefault(x => x.PendingJobType == jobType && !x.IsLocked &&
                                                 string.Equals(x.Filename, filename, System.StringComparison.InvariantCultureIgnoreCase));

        private PendingJobItem AddJob(PendingJobTypes jobType, HeliumTrack track, string filename, string cache, string cacheId3V1)
        {
            var job = new PendingJobItem { Track = track, PendingJobType = jobType, Filename = filename, Cache = cache, CacheId3V1 = cacheId3V1 };
            _pendingJobItems.Add(job);
            return job;
        }

        private static bool IsAnalysisJob(PendingJobTypes jobType) =>
            jobType == PendingJobTypes.BpmUpdateInTags || jobType == PendingJobTypes.TemperatureUpdateInDatabase || jobType == PendingJobTypes.KeyUpdateInDatabase ||
            jobType == PendingJobTypes.JobUpdateLyrics;

        private static void SetAnalysisValue(IMAudioFile audioFile, PendingJobItem jobItem)
        {
            switch (jobItem.PendingJobType)
            {
                case PendingJobTypes.BpmUpdateInTags:
                    // The tempo is rounded to a whole number and written with invariant digits:
                    // 127.6 becomes "128", and a midpoint such as 126.5 rounds to even, giving
                    // "126".
                    audioFile.SetBpm(System.Math.Round(jobItem.NewFloatValue).ToString(CultureInfo.InvariantCulture));
                    // The play counter is written only when positive, so 0 leaves the file's
                    // counter untouched.
                    if (jobItem.PlayCounter > 0)
                        audioFile.SetPlayCounter(jobItem.PlayCounter);
                    break;
                case PendingJobTypes.TemperatureUpdateInDatabase:
                    audioFile.SetTemperature(jobItem.NewFloatValue);
                    break;
                case PendingJobTypes.KeyUpdateInDatabase:
                    audioFile.SetInitialKey(jobItem.NewStringValue);
                    break;
                case PendingJobTypes.JobUpdateLyrics:
                    audioFile.SetLyrics(jobItem.NewStringValue);
                    break;
            }
        }
    }
}
