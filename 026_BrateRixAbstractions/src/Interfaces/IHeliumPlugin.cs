/*
 * Defines one contract through which a plug-in serves every kind of lookup, with a boolean
 * Supports property next to each download. Picture and lyrics downloads deliver each hit through
 * an Action callback and return a plain Task; artist and label information downloads return the
 * filled object. DownloadTrackinfo sends PluginTrackSearchResult items to an ITrackCallback, while
 * DownloadTrackResult takes a string id and data and returns a PluginAlbumInformation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface IHeliumPlugin
    {
        string PluginName { get; }

        string Version { get; }

        string Filename { get; }

        bool SupportsArtistInformation { get; }

        bool SupportsArtistPicture { get; }

        bool SupportsAlbumPicture { get; }

        bool SupportsTrackinfo { get; }

        bool SupportsConfig { get; }

        bool SupportsLabelInformation { get; }

        bool SupportsLabelPicture { get; }
        
        bool SupportsLyrics { get; }

        Task<PluginArtist> DownloadArtistInformation(PluginArtist artist, CancellationToken ct);

        Task DownloadArtistPicture(PluginArtist artist, CancellationToken ct, Action<PluginImage> updateAction);

        Task DownloadAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction);

        /// <summary>
        /// Takes the artist first and the title second, the opposite order to
        /// ITrackInformationPlugin.GetTrackInformationSearch.
        /// </summary>
        Task DownloadTrackinfo(string artist, string title, CancellationToken ct, ITrackCallback updateCallback);

        Task<PluginAlbumInformation> DownloadTrackResult(string id, string data, CancellationToken ct);

        Task<PluginLabelInformation> DownloadLabelInformation(PluginLabelInformation label, CancellationToken ct);

        void ConfigurePlugin();

        Task DownloadLabelPicture(PluginLabelInformation label, CancellationToken ct, Action<PluginImage> updateAction);

        Task DownloadLyrics(PluginLyricsInput input, CancellationToken ct, Action<PluginLyricsResult> updateAction); 
    }
}
