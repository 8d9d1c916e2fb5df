/*
 * One call taking an IMAudioFile and a filename, returning a bool result.
 */
using ZalreLia;

namespace Helium.App.Models.Interfaces
{
	public interface ILoadAudioFileHandler
	{
		bool LoadTagsFromFileAndPendingJobs(IMAudioFile af, string filename);
	}
}
