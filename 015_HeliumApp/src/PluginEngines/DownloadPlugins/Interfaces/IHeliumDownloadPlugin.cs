/*
 * Contract for one download plugin. It carries identity (name, version and filename), read-only
 * Supports flags for each content kind, settable PreferredFor flags, a Disabled switch, and one
 * download method per kind. Every download takes a CancellationToken. Some return their result as
 * a typed task, while others return a plain Task and deliver results through an Action callback or
 * ITrackCallback.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Interfaces;

namespace Helium.App.PluginEngines.DownloadPlugins.Interfaces;

public interface IHeliumDownloadPlugin
{
    public string PluginName { get; }
    public string Version { get; }
    public string Filename { get; }
    public bool SupportsArtistInformation { get; }
    public bool SupportsArtistPicture { get; }
    public bool SupportsAlbumPicture { get; }
    public bool SupportsTrackinfo { get; }
    public bool SupportsConfig { get; }
    public bool SupportsLabelInformation { get; }
    public bool SupportsLabelPicture { get; }
    public bool SupportsLyrics { get; }
    /// <summary>
    /// PreferredFor flags are settable and match the Supports flags above, except SupportsConfig,
    /// which has no PreferredFor counterpart.
    /// </summary>
    public bool PreferredForArtistInformation { get; set; }
    public bool PreferredForArtistPicture { get; set; }
    public bool PreferredForAlbumPicture { get; set; }
    public bool PreferredForTrackinfo { get; set; }
    public bool PreferredForLabelInformation { get; set; }
    public bool PreferredForLabelPicture { get; set; }
    public bool PreferredForLyrics { get; set; }
    public bool Disabled { get; set; }
    Task<PluginArtist> DownloadArtistInformation(PluginArtist artist, CancellationToken ct);
    Task DownloadArtistPicture(PluginArtist artist, CancellationToken ct, Action<PluginImage> updateAction);
    /// <summary>
    /// Unlike the artist picture call, this one also takes an extraData string.
    /// </summary>
    Task DownloadAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction, string extraData);
    /// <summary>
    /// Takes plain artist and title strings and a string named extraDataJson, and reports results
    /// through ITrackCallback rather than a return value.
    /// </summary>
    Task DownloadTrackinfo(string artist, string title, string extraDataJson, CancellationToken ct, ITrackCallback updateCallback);
    Task<PluginAlbumInformation> DownloadTrackResult(string id, string data, CancellationToken ct);
    Task<PluginLabelInformation> DownloadLabelInformation(PluginLabelInformation label, CancellationToken ct);
    /// <summary>
    /// Looks up album information by an id whose kind is given by PluginExternalIds.
    /// </summary>
    Task<PluginAlbumInformation> DownloadAlbumInformation(string id, PluginExternalIds idType, CancellationToken ct);
    void ConfigurePlugin();
    Task DownloadLabelPicture(PluginLabelInformation label, CancellationToken ct, Action<PluginImage> updateAction);
    Task DownloadLyrics(PluginLyricsInput input, CancellationToken ct, Action<PluginLyricsResult> updateAction);
}
