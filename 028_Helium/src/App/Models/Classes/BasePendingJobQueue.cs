/*
 * Holds an in-memory list of pending tag-write jobs (rating, play counter, analysis values, and
 * whole-tag writes from cache files) and commits them to audio files one per DequeueJobItem call.
 * Callers add work through EnqueueJobItem or AddJobs. A commit skips a locked head job and moves a
 * job to the end when its file is playing or an IOException is thrown. It raises both tagged
 * events when a write succeeds. A rating or play-counter change for a file that already has an
 * unlocked UpdateTagsFromCache job is written straight into that job's cache file instead of being
 * queued. _activeFile names the file being written so readers can wait for it.
 */
using Helium.App.Models.Helpers;
namespace Helium.App.Models.Classes
{
    #region usings

    using System.Collections.Generic;
    using System.IO;

    using Helium.Abstractions.Interfaces;
    using Helium.App.Models.Interfaces;
    using Helium.App.Models.Types;
    using Helium.Core.Utils;
    using Helium.Models;

    using ZalreLia;
    using ZalreLia.Abstractions.Interfaces;
    using ZalreLia.Abstractions.Types;

    using System.Linq;

    #endregion

    public partial class BasePendingJobQueue : IPendingJobQueue  
    {
        #region Fields

        /// <summary>
        /// Receives a count before each commit and is cleared when the queue is empty.
        /// </summary>
        private readonly IStatusUpdater _statusUpdater;

        /// <summary>
        /// Checked before writing so a file that is playing is not touched; its job moves to the
        /// end of the list.
        /// </summary>
        private readonly ICurrentlyPlayingFile _currentlyPlayingFile;

        /// <summary>
        /// Errors other than IOException are logged here, and the job is then dropped rather than
        /// retried.
        /// </summary>
        private readonly ILog _log;
        private readonly IImTagLogger _tagLogger;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// </summary>
        public BasePendingJobQueue(ICurrentlyPlayingFile currentlyPlaying, ILog log, IStatusUpdater statusUpdater, IImTagLogger tagLogger)
        {
            _currentlyPlayingFile = currentlyPlaying;
            _log = log;
            _tagLogger = tagLogger;
            _statusUpdater = statusUpdater;
            // Empty means no file write is in progress; InternalUpdateFile sets this to the target
            // file and empties it again before returning.
            _activeFile = string.Empty; // if this is used its a file update progressing
        }

        #endregion

        #region Public Properties

        private string _activeFile;
        public string ActiveFile
        {
            get
            {
                return _activeFile;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each read builds a new IMAudioFile, so every load starts from a fresh object;
        /// InternalUpdateFile reads it twice, once to build the temp caches and once for the final
        /// write.
        /// </summary>
        private IMAudioFile GetAudioFile
        {
            get
            {
                return new IMAudioFile(HeliumGlobal.Instance.Id3V2TagModes, HeliumGlobal.Instance, HeliumGlobal.Instance, false, _tagLogger);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The queue itself, filled in arrival order; locked head jobs are skipped and retried jobs
        /// are appended to the end. Filename matching on it ignores case, except the now-playing
        /// check.
        /// </summary>
        private readonly List<PendingJobItem> _pendingJobItems = new List<PendingJobItem>();

        #endregion

        #region Public Methods and Operators

        public void DebugQueue()
        {
            var output = new System.Text.StringBuilder();
            output.AppendLine("WORK QUEUE");
            
            foreach (var pendingJob in _pendingJobItems)
            {
                output.AppendLine("UNHANDLED: " + pendingJob.PendingJobType + " " + pendingJob.Filename);
            }
        }

        public void RemoveJobsByFilenameAndType(string filename, PendingJobTypes jobType)
        {
            // Removes only the jobs that match both the file, ignoring case, and the given type.
            _pendingJobItems.RemoveAll(x => x.Filename.Equals(filename, System.StringComparison.InvariantCultureIgnoreCase) && x.PendingJobType == jobType);
        }

        public void RemoveAllJobs(string filename)
        {
            // Removes every job for the file, whatever its type.
            _pendingJobItems.RemoveAll(x => x.Filename.Equals(filename, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public PendingJobItem JobItemByFilenameAndType(string filename, PendingJobTypes jobType)
        {
            // if still empty return nothing
            if (_pendingJobItems == null)
            {
                return null;
            }

            // The search runs over an array copy, so a change to the list while the search runs
            // does not affect it.
            var snapshot = _pendingJobItems.ToArray();

            if (snapshot.Any())
            {
                return snapshot.FirstOrDefault(x => x.Filename.Equals(filename, System.StringComparison.InvariantCultureIgnoreCase) && x.PendingJobType == jobType);
            }

            return null;
        }

        /// <summary>
        /// Puts the rating into an existing ID3v2 cache file and does nothing if the file is
        /// missing; the active tag is copied into ID3v2 first so the rating lands in the tag that
        /// is saved back over the same path.
        /// </summary>
        public void UpdateRatingInCacheFile(string cacheFile, int rating)
        {
            if (System.IO.File.Exists(cacheFile))
            {
                // audioFile contains cache file
                var audioFile = GetAudioFile;
                audioFile.LoadFile(cacheFile, false);
                audioFile.CopyActiveTagTypeToId3V2();
                audioFile.SetRating(rating);
                audioFile.SaveId3V2CacheAsFile(cacheFile, true);
            }
        }

        /// <summary>
        /// Same steps as the rating update, but the value written into the cache file is the play
        /// counter.
        /// </summary>
        public void UpdatePlaycounterInCacheFile(string cacheFile, int playCounter)
        {
            if (System.IO.File.Exists(cacheFile))
            {
                // audioFile contains cache file
                var audioFile = GetAudioFile;
                audioFile.LoadFile(cacheFile, false);
                audioFile.CopyActiveTagTypeToId3V2();
                audioFile.SetPlayCounter(playCounter);
                audioFile.SaveId3V2CacheAsFile(cacheFile, true);
            }
        }

        /// <summary>
        /// adds a pending job for a specified file 
        /// </summary>
        /// <param name="jobType">
        /// </param>
        /// <param name="newValue">
        /// </param>
        /// <param name="filename">
        /// </param>
        /// <param name="cache">
        /// </param>
        /// <param name="cacheId3V1">
        /// </param>
        public void EnqueueJobItem(PendingJobTypes jobType, HeliumTrack track, int newValue, string filename, string cache, string cacheId3V1)
        {
            // Rating and analysis jobs always reach the add below unless an earlier return is
            // taken; only the play-counter branch can clear this flag.
            var add = true;
            if (jobType == PendingJobTypes.UpdateRating)
            {
                // An unlocked UpdateTagsFromCache job will later write its cache to the file, so
                // the rating goes into that cache and no separate job is queued. A locked job,
                // such as one whose cache a loader is reading, falls through to normal queuing.
                var batch = _pendingJobItems.FirstOrDefault(x => x.PendingJobType == PendingJobTypes.UpdateTagsFromCache && string.Equals(x.Filename, filename, System.StringComparison.InvariantCultureIgnoreCase));

                if (batch != null && !batch.IsLocked)
                {
                    UpdateRatingInCacheFile(batch.Cache, newValue);
                    return;
                }

                // find existing item with update rating and update value if we find one
                var job = _pendingJobItems.FirstOrDefault(x => x.PendingJobType == PendingJobTypes.UpdateRating && string.Equals(x.Filename, filename, System.StringComparison.InvariantCultureIgnoreCase));

                // Keeps at most one UpdateRating job per file: a rating of 3 followed by 5 leaves
                // one job whose NewValue is 5.
                if (job != null)
                {
                    job.NewValue = newValue;
                    return;
                }
            }

            if (jobType == PendingJobTypes.UpdatePlaycounter)
            {
                try
                {
                    var batch = _pendingJobItems.FirstOrDefault(x => x.PendingJobType == PendingJobTypes.UpdateTagsFromCache && string.Equals(x.Filename, filename, System.StringComparison.InvariantCultureIgnoreCase));

                    if (batch != null && !batch.IsLocked)
                    {
                        UpdatePlaycounterInCacheFile(batch.Cache, newValue);
                        return;
                    }

                    // find existing item with update playcounter and update value if we find one
                    var job = _pendingJobItems.FirstOrDefault(x => x.PendingJobType == PendingJobTypes.UpdatePlaycounter && string.Equals(x.Filename, filename, System.StringComparison.InvariantCultureIgnoreCase));

                    if (job != null)
                    {
                        job.NewValue = newValue;
                        return;
                    }

                    // Play-counter jobs are queued only for files with a .mp3 extension in any
                    // case. If this block throws before the flag is cleared, the catch swallows
                    // the error and the job is still added.
                    if (Path.GetExtension(filename).ToLowerInvariant() != ".mp3")
                    {
                        add = false;
                    }
                }
                catch
                {
                }
            }

            if (add)
            {
                // Track is null for jobs created by AddJobs; InternalUpdateFile reads Track only
                // for UpdateRating jobs.
                var pendingJob = new PendingJobItem { Track = track, PendingJobType = jobType, NewValue = newValue, Filename = filename, Cache = cache, CacheId3V1 = cacheId3V1 };
                _pendingJobItems.Add(pendingJob);
            }
        }

        /// <summary>
        /// Takes the head job; it throws on an empty list, so callers check Count first as
        /// WriteNextJobItem does.
        /// </summary>
        public PendingJobItem Dequeue()
        {
            var retVal = _pendingJobItems[0];
            _pendingJobItems.RemoveAt(0);
            return retVal;
        }

        /// <summary>
        /// Takes the second job, used when the head is locked; it needs at least two jobs in the
        /// list.
        /// </summary>
        public PendingJobItem DequeueNext()
        {
            var retVal = _pendingJobItems[1];
            _pendingJobItems.RemoveAt(1);
            return retVal;
        }

        // write tags from specified pendingJob item to the specified file
        private void InternalUpdateFile(string filename, PendingJobItem jobItem)
        {
            // Marks this file as busy so loaders polling ActiveFile wait until the write ends.
            _activeFile = filename;

            var retVal = GetAudioFile;
            try
            {
                retVal.LoadFile(filename, false);
                retVal.CopyActiveTagTypeToId3V2();
            }
            catch (System.IO.IOException)
            {
                // When the file cannot be opened, the job is appended for a later retry.
                _pendingJobItems.Add(jobItem);
                _activeFile = string.Empty;
                return;
            }
            catch (System.Exception ex)
            {
                _log.Error("Error saving tags: " + jobItem.Filename + " error: " + ex.Message, false);
                _activeFile = string.Empty;
                return;
            }

            // Only the job's own value is changed; every other tag comes from what was just loaded
            // from the file.
            if(jobItem.PendingJobType == PendingJobTypes.UpdatePlaycounter)
            {
                retVal.SetPlayCounter(jobItem.NewValue);
            } else if (IsAnalysisJob(jobItem.PendingJobType))
            {
                SetAnalysisValue(retVal, jobItem);
            } else if (jobItem.PendingJobType == PendingJobTypes.UpdateRating)
            {
                // A positive ParentDetailId marks a subtrack. CurrentTrack is used 1-based, so
                // track 3 updates subtrack index 2. The file-level rating is then set from
                // sManager.GetAverageRating instead of the job's value.
                if (jobItem.Track.ParentDetailId > 0)
                {
                    // we have subtracks
                    var sManager = new SubtrackManager();
                    sManager.ParseXml(retVal.Subtracks);
                    sManager.Subtracks[jobItem.Track.CurrentTrack - 1].Rating = jobItem.NewValue;
                    retVal.SetSubtracks(sManager.ToXml);
                    retVal.SetRating(sManager.GetAverageRating);
                }
                else
                {
                    retVal.SetRating(jobItem.NewValue);
                }
            }

            var tmpPath = HeliumGlobal.Instance.TempPath;
            var tempGuid = System.Guid.NewGuid().ToString();

            // The three temp cache paths share one GUID and differ only by extension; TempPath is
            // joined with no separator, so it is expected to end with one.
            var tempFilenameId32 = string.Format("{0}{1}.id32", tmpPath, tempGuid);
            var tempFilenameId31 = string.Format("{0}{1}.id31", tmpPath, tempGuid);
            var tempFilenameL32 = string.Format("{0}{1}.l32", tmpPath, tempGuid);


            retVal.SaveId3V2CacheAsFile(tempFilenameId32, true);
            // An ID3v1 cache is made only for MPEG files that already carry an ID3v1 tag;
            // otherwise the path is emptied, so WriteTagsToFile receives an empty name and no
            // delete is tried.
            if (retVal.ActiveFileType == AudioFileTypes.MPEG && retVal.Id3V1Tag.Exists)
            {
                retVal.SaveId3V1CacheAsFile(tempFilenameId31, true);
            }
            else
            {
                tempFilenameId31 = string.Empty;
            }

            // The Lyrics3 cache follows the same rule: it is saved only when the tag exists and
            // emptied otherwise.
            if (retVal.Lyrics3Tag.Exists)
            {
                retVal.SaveLyrics3V2CacheAsFile(tempFilenameL32);
            }
            else
            {
                tempFilenameL32 = string.Empty;
            }

            try
            {
                // A fresh object is loaded from the target file for the write, while the new tag
                // contents come from the temp cache files saved above.
                retVal = GetAudioFile;
                retVal.LoadFile(jobItem.Filename, false);
                retVal.WriteTagsToFile(jobItem.Filename, tempFilenameId32, tempFilenameId31, tempFilenameL32);

                System.IO.File.Delete(tempFilenameId32);

                if (!string.IsNullOrEmpty(tempFilenameId31))
                {
                    System.IO.File.Delete(tempFilenameId31);
                }

                if (!string.IsNullOrEmpty(tempFilenameL32))
                {
                    System.IO.File.Delete(tempFilenameL32);
                }

                // The tagged events fire only after the write and deletes succeed.
                OnFileTagged(jobItem.Filename);
            }
            catch (System.IO.IOException)
            {
                // An IOException during the write appends the job again for a retry.
                _pendingJobItems.Add(jobItem);
            }
            catch (System.Exception ex)
            {
                _log.Error("Error saving tags: " + jobItem.Filename + " error: " + ex.Message, false);
            }

            _activeFile = string.Empty;
        }

        public void DequeueJobItem()
        {
            // IsCommittingJobs is true only for the duration of one WriteNextJobItem call; the
            // finally block resets it even if that call throws.
            IsCommittingJobs = true;
            try
            {
                WriteNextJobItem();
            }
            finally
            {
                IsCommittingJobs = false;
            }
        }

        private void WriteNextJobItem()
        {
            // update UI

            if(_pendingJobItems.Count == 0)
            {
                 // An empty queue only clears the status bar and returns.
                 _statusUpdater.ClearStatusBar();
                return;
            }

            _statusUpdater.UpdateStatusBar(_pendingJobItems.Count + 1);

            PendingJobItem jobItem;

            // skip locked tasks if multiple tasks remaining
            if(_pendingJobItems[0].IsLocked)
            {
                // A locked head stays in place and the second job is taken; when the locked job is
                // the only one, nothing is done this call.
                if (_pendingJobItems.Count > 1)
                {
                    jobItem = DequeueNext();
                }
                else
                {
                    // nothing else do to do
                    return;
                }
            }
            else
            {
                jobItem = Dequeue();
            }
           

            // This check uses case-sensitive ==, unlike the case-insensitive filename matching
            // elsewhere in the queue.
            if (_currentlyPlayingFile.NowPlayingFilename == jobItem.Filename)
            {
                // file currently playing, move to end of list and try again later...
                _pendingJobItems.Add(jobItem);
                return;
            }

            if (jobItem.PendingJobType == PendingJobTypes.UpdatePlaycounter)
            {
                // The job is already dequeued, so when its file no longer exists the job is
                // dropped without a message.
                if (System.IO.File.Exists(jobItem.Filename))
                {
                    InternalUpdateFile(jobItem.Filename, jobItem);
                }
            }
            else if (jobItem.PendingJobType == PendingJobTypes.UpdateRating)
            {
                if (System.IO.File.Exists(jobItem.Filename))
                {
                    InternalUpdateFile(jobItem.Filename, jobItem);
                }
            }
            else if (IsAnalysisJob(jobItem.PendingJobType))
            {
                // Tempo, temperature, key and downloaded lyrics: written through the cache files as the rating is.
                if (System.IO.File.Exists(jobItem.Filename))
                {
                    InternalUpdateFile(jobItem.Filename, jobItem);
                }
            }
            else if (jobItem.PendingJobType == PendingJobTypes.UpdateTagsFromCache)
            {
                if (System.IO.File.Exists(jobItem.Filename))
                {
                    var audioFile = GetAudioFile;
                    try
                    {
                        audioFile.LoadFile(jobItem.Filename, false);
                        // Writes the tags held in the job's cache files; no Lyrics3 cache is
                        // passed here.
                        audioFile.WriteTagsToFile(jobItem.Filename, jobItem.Cache, jobItem.CacheId3V1, string.Empty);

                        System.IO.File.Delete(jobItem.Cache);
                        System.IO.File.Delete(jobItem.CacheId3V1);
                        OnFileTagged(jobItem.Filename);
                    }
                    catch (System.IO.IOException)
                    {
                        // occurs when the dequeued job's file is in use
                        //     and the tag editor is writing to file...
                        _pendingJobItems.Add(jobItem);
                    }
                    catch (System.Exception ex)
                    {
                        _log.Error("Error saving tags: " + jobItem.Filename + " error: " + ex.Message, false);
                    }
                }
            }
        }

        /// <summary>
        /// create PendingJobs so the files will be flushed later...
        /// </summary>
        public void AddJobs(IMFileList fileList)
        {
            int index = 0;
            var audioFile = GetAudioFile;
            foreach (var file in fileList.FileList)
            {
                // For each file, pending rating and play-counter values are folded into its temp
                // cache files first, so the single cache job queued below still carries them.
                var ratingJob = JobItemByFilenameAndType(file.Filename, PendingJobTypes.UpdateRating);
                var playCounterJob = JobItemByFilenameAndType(file.Filename, PendingJobTypes.UpdatePlaycounter);

                if (ratingJob != null || playCounterJob != null)
                {
                    if (System.IO.File.Exists(file.TempFilename))
                    {
                        audioFile.LoadFile(file.TempFilename, false);
                        audioFile.CopyActiveTagTypeToId3V2();

                        if (ratingJob != null)
                        {
                            audioFile.SetRating(ratingJob.NewValue);
                        }

                        if (playCounterJob != null)
                        {
                            audioFile.SetPlayCounter(playCounterJob.NewValue);
                        }

                        audioFile.SaveId3V2CacheAsFile(file.TempFilename, true);
                        // The ID3v1 cache is saved only when that temp file already exists.
                        if (System.IO.File.Exists(file.TempFilenameId3v1))
                            audioFile.SaveId3V1CacheAsFile(file.TempFilenameId3v1, true);
                        
                    }
                }

                // Removing every job for the file before enqueueing leaves exactly one
                // UpdateTagsFromCache job per file and drops the folded rating and play-counter
                // jobs; that job type skips both merge branches and is always added.
                RemoveAllJobs(file.Filename);
                EnqueueJobItem(PendingJobTypes.UpdateTagsFromCache, null, -1, file.Filename, file.TempFilename, file.TempFilenameId3v1);

                index++;
            }
        }

        /// <summary>
        /// True when a job waits for this file (compared ignoring case).
        /// </summary>
        public bool FileExistsInQueue(string filename)
        {
            return _pendingJobItems.Any(x => x.Filename.Equals(filename, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public bool AnyFileExistsInQueue(IMFileList filelist)
        {
            // This is true as soon as any listed file has at least one job; Any stops at the first
            // match.
            return filelist.FileList.Select(file => _pendingJobItems.FirstOrDefault(x => x.Filename.Equals(file.Filename, System.StringComparison.InvariantCultureIgnoreCase))).Any(item => item != null);
        }
        #endregion

        #region IPendingJobQueue Members

        public void UnlockAllJobs()
        {
            // Clears the locks that loaders set on cache jobs, so WriteNextJobItem can commit
            // those jobs again.
            foreach(var item in _pendingJobItems)
            {
                item.IsLocked = false;
            }
        }

        public int Count { get { return _pendingJobItems.Count; } }

        /// <summary>
        /// Only DequeueJobItem sets this.
        /// </summary>
        public bool IsCommittingJobs { get; private set; }

        public event System.Action<string> FileBackgroundTaggedAction;

        public event System.Action<string> UpdateLastModifiedAction;

        private void OnFileTagged(string filename)
        {
            // Both events fire after a successful write, file tagged first, and either is skipped
            // when it has no subscriber.
            FileBackgroundTaggedAction?.Invoke(filename);
            UpdateLastModifiedAction?.Invoke(filename);
        }
        #endregion
    }
}
