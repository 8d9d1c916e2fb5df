/*
 * Declares play queue storage: reading its items and id, creating it, and saving a list of
 * HeliumTrack objects.
 */
using Helium.App.Models.Types;
using System.Collections.Generic;

namespace Helium.Dal.Interfaces
{
    public interface IPlayQueueDal
    {
        List<PlayQueueItem> GetPlayQueue();
        int GetPlayQueueId();
        void CreatePlayQueue();
        void SavePlayQueue(List<HeliumTrack> tracks);
    }
}
