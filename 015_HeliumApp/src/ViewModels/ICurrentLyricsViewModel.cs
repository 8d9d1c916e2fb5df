/*
 * Declares a lyrics contract: an async refresh for the current file, the lyrics text, a synced
 * flag, position updates and a stop notice.
 */
using System.Threading.Tasks;

namespace Helium.App.ViewModels;

public interface ICurrentLyricsViewModel
{
	Task UpdateLyricsForCurrentFile();
	bool HasSyncedLyrics { get; set; }
	string Lyrics { get; set; }
	void UpdateLyricsTime(double position);
	void MusicStopped();
}
