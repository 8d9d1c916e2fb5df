/*
 * Declares reading, creating and saving the play queue; the reads are async, while create and save
 * are synchronous.
 */
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces;

public interface IPlayQueueDal
{
    Task<List<PlayQueueItem>> GetPlayQueueAsync();
    Task<int> GetPlayQueueIdAsync();
    void CreatePlayQueue();
    void SavePlayQueue(List<HeliumTrack> tracks);
}
