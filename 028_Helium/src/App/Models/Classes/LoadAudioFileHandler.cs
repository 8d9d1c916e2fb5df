namespace Helium.App.Models.Classes
{
    using System;
    using System.IO;
    using System.Threading;

    using Helium.App.Models.Interfaces;
    using Helium.Core.Utils;

    using ZalreLia;

    public class LoadAudioFileHandler : ILoadAudioFileHandler
    {
        private readonly IPendingJobQueue _pendingJobQueue;

        private readonly IShowErrorWindow _showErrorWindow;

        public LoadAudioFileHandler(IPendingJobQueue pendingJobQueue, IShowErrorWindow showErrorWindow)
        {
            _pendingJobQueue = pendingJobQueue;
            _showErrorWindow = showErrorWindow;
        }

        public bool LoadTagsFromFileAndPendingJobs(IMAudioFile af, string filename)
        {
            // Blocks the calling thread in 1.5-second steps until any write to this file finishes,
            // so the tags read are not half-written.
            while (_pendingJobQueue.ActiveFile.Equals(filename, StringComparison.InvariantCultureIgnoreCase))
            {
                Thread.Sleep(1500);
            }

            PendingJobItem item = _pendingJobQueue.JobItemByFilenameAndType(filename, PendingJobTypes.UpdateTagsFromCache);

            // A queued cache job holds newer tags than the file on disk, so the cache is loaded
            // instead. It is locked so the queue will not write it or merge ratings into it while
            // the file is loaded.
            if (item != null)
            {
                // When the file is missing, the cache is not loaded but the job is still locked.
                if(File.Exists(filename)) af.LoadFile(item.Cache, false);
                item.IsLocked = true;
            }
            else
            {
                try
                {
                    af.LoadFile(filename, false);
                }
                catch (Exception)
                {
                    // we prob could not load the file.. it is stored somewhere.
                    // return false so it can be loaded with the tag import feature...
                    return false;
                }
            }

            af.CopyActiveTagTypeToId3V2();

            item = _pendingJobQueue.JobItemByFilenameAndType(filename, PendingJobTypes.UpdatePlaycounter);

            if (item != null)
            {
                // NOTE: SetPlayCounter Sets string modified to true...
                //  so if we have tag minus lyrics and we SetPlayCounter
                //  it will layter write all tags...
                af.SetPlayCounter(item.NewValue);

                // so we just set to force Id3V2
                //  switching available tag modes not recommened but gets the job done...
                af.ForceId3v2CacheMode();
            }

            // Pending values are applied in memory and then dropped from the queue, so whoever
            // saves this loaded file must persist them.
            _pendingJobQueue.RemoveJobsByFilenameAndType(filename, PendingJobTypes.UpdatePlaycounter);

            item = _pendingJobQueue.JobItemByFilenameAndType(filename, PendingJobTypes.UpdateRating);

            if (item != null)
            {
                if (item.Track.ParentDetailId > 0)
                {
                    // we have subtracks
                    var sManager = new SubtrackManager();
                    sManager.ParseXml(af.Subtracks);
                    // CurrentTrack is 1-based; the whole-file rating is recalculated as the
                    // average of the subtrack ratings.
                    sManager.Subtracks[item.Track.CurrentTrack - 1].Rating = item.NewValue;
                    af.SetSubtracks(sManager.ToXml);
                    af.SetRating(sManager.GetAverageRating);
                }
                else
                {
                    af.SetRating(item.NewValue);
                }

                af.ForceId3v2CacheMode();
            }

            _pendingJobQueue.RemoveJobsByFilenameAndType(filename, PendingJobTypes.UpdateRating);

            return true;
        }
    }
}
