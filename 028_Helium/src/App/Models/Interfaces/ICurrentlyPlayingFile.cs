/*
 * Contract for reading and setting the name of the file now playing.
 */
namespace Helium.App.Models.Interfaces
{
	public interface ICurrentlyPlayingFile
	{
		string NowPlayingFilename { get; set; }
	}
}
