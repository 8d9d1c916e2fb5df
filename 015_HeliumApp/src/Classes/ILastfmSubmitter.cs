/*
 * Asynchronously sends Last.fm now-playing updates and track submissions, each identified by an
 * integer id.
 */
namespace Helium.App.Classes;

public interface ILastfmSubmitter
{
	Task UpdateLastFmNowPlayingByIdAsync(int id);
	Task SubmitTrackToLastFmByIdAsync(int id);
}
