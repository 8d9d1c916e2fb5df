using Helium.Abstractions.Models.Api.Hub.Models;

namespace Helium.Abstractions.Interfaces.Api
{
    /// <summary>
    /// What the remote API asks of the running player: playback, the play queue, playlists and
    /// files served to clients. Ids are database ids.
    /// </summary>
    public interface IRemoteActions
    {
        string GetVersion();
        /// <summary>
        /// 1 when the player accepts the client.
        /// </summary>
        int Handshake();
        int GetActiveUserId();

        PlayQueue GetPlayQueue();
        int GetActiveIndex();
        PlayerInfo PlayerState();
        NowPlayingInfo GetNowPlayingInfo();

        void Play();
        void Next();
        void Previous();
        int GetPosition();
        void SetPosition(int position);
        int GetVolume();
        void SetVolume(int volume);

        void PlayFileAtIndex(int index);
        void PlayByDatabaseId(int id);
        void ClearPlayQueue();
        void PlayAlbum(int id);
        void EnqueueAlbumNext(int id);
        void EnqueueAlbumLast(int id);
        void PlayPlaylist(int id);
        void EnqueuePlaylistNext(int id);
        void EnqueuePlaylistLast(int id);
        void PlaySmartPlaylist(int id);
        void EnqueueSmartPlaylistNext(int id);
        void EnqueueSmartPlaylistLast(int id);
        void EnqueueTrackNext(int id);
        void EnqueueTrackLast(int id);
        void AddTrackToPlaylist(int playlistId, int id);
        void AddAlbumToPlaylist(int playlistId, int id);

        /// <summary>
        /// Path of the file to stream for the track, converted when the client cannot play the
        /// original.
        /// </summary>
        string TranscodeFile(int id);
        /// <summary>
        /// Path of a file holding only the given subtrack.
        /// </summary>
        string ExtractSubtrack(int id);
        string DefaultAlbumPicture();
        void RecacheTrack(int id);
        void UpdatePlaycounterOnTags(int id, int count);
    }
}
