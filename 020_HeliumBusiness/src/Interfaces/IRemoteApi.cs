/*
 * Declares a remote channel that is started from a config file path and a Uri, then publishes
 * player, queue and change updates; each member except IsConnected returns a Task.
 */
using System;
using System.Threading.Tasks;

namespace Helium.Business.Interfaces
{
    public interface IRemoteApi
    {
        Task Start(string configFilePath, Uri uri);
        Task Stop();

        bool IsConnected { get; }

        Task PublishPlayerState();
        Task PublishPlayerPosition(double position);
        Task PublishNowPlayingInfo();
        Task PublishPlayerVolume(byte volume);
        Task PublishPlayQueue();
        Task PublishTrackChanged(int trackId);
        Task PublishAlbumChanged(int albumId);
    }
}
