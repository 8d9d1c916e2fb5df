using Helium.App.Models.Helpers;
using Helium.App.Models.Classes;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.Models.Interfaces
{
	/// <summary>
	/// Queue of pending tag-write jobs, keyed by filename and job type.
	/// </summary>
	public interface IPendingJobQueue
	{
		void DebugQueue();
		void RemoveJobsByFilenameAndType(string filename, PendingJobTypes jobType);
		void RemoveAllJobs(string filename);
		PendingJobItem JobItemByFilenameAndType(string filename, PendingJobTypes jobType);
		bool AnyFileExistsInQueue(IMFileList filelist);
		bool FileExistsInQueue(string filename);
		/// <summary>
		/// Adds a job for a file; newValue holds the rating or play count, and cache and cacheId3V1
		/// hold cached tag data.
		/// </summary>
		void EnqueueJobItem(PendingJobTypes jobType, HeliumTrack track, int newValue, string filename, string cache, string cacheId3V1);
		/// <summary>
		/// Adds a job carrying an analysed value (tempo, temperature) and the play counter to write with it (0: none).
		/// </summary>
		void EnqueueJobItem(PendingJobTypes jobType, HeliumTrack track, float newValue, string filename, string cache, string cacheId3V1, int playCounter);
		/// <summary>
		/// Adds a job carrying a text value (the key, downloaded lyrics).
		/// </summary>
		void EnqueueJobItemString(PendingJobTypes jobType, HeliumTrack track, string newValue, string filename, string cache = "", string cacheId3V1 = "");
		/// <summary>
		/// Dequeue returns the removed item, while DequeueJobItem discards it.
		/// </summary>
		PendingJobItem Dequeue();
		void DequeueJobItem();
		int Count { get; }
		/// <summary>
		/// Filename of the job currently being processed.
		/// </summary>
		string ActiveFile { get; }

		void UpdateRatingInCacheFile(string cacheFile, int rating);
		void UpdatePlaycounterInCacheFile(string cacheFile, int playCounter);

		/// <summary>
		/// Adds jobs for every file in the list; AnyFileExistsInQueue checks the same kind of list.
		/// </summary>
		void AddJobs(IMFileList fileList);
		void UnlockAllJobs();

		/// <summary>
		/// True while DequeueJobItem writes a job's tags.
		/// </summary>
		bool IsCommittingJobs { get; }
		/// <summary>
		/// Raised with the filename after a job's tags were written to it (the views reload it, the library takes its new
		/// modification time).
		/// </summary>
		event System.Action<string> FileBackgroundTaggedAction;
		event System.Action<string> UpdateLastModifiedAction;
	}
}
