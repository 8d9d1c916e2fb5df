/*
 * Wraps download plugins and scripts as bindable view models for a plugin options page.
 * OptionsPageScript keeps its own Disabled flag and raises a change notification when it is set.
 * OptionsPagePlugin keeps no state of its own. Every property reads from the wrapped
 * IHeliumDownloadPlugin, and the Preferred and Disabled setters write straight into that plugin
 * before notifying, so an edit reaches the plugin the moment a binding sets it. ConfigurePlugin
 * passes control to the plugin's own configuration.
 */
using System.Linq.Expressions;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers.View;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;

namespace Helium.App.Features.Options.Plugins;

public class OptionsPageScript : HeliumViewModelBase
{
    public string Filename { get; set; }
    public string ScriptName { get; set; }
    public ScriptType ScriptType { get; set; }

    private bool _disabled;
    public bool Disabled
    {
        get { return _disabled; }
        set
        {
            _disabled = value;
            // The lambda names the property to the base class, so renaming Disabled keeps the
            // notification in step without a string to update.
            OnPropertyChanged(() => Disabled);
        }
    }
}

public class OptionsPagePlugin : HeliumViewModelBase
{
    /// <summary>
    /// All values live on this plugin instance, so two wrappers built over the same plugin show
    /// each other's edits.
    /// </summary>
    private readonly IHeliumDownloadPlugin _heliumDownloadPlugin;

    public OptionsPagePlugin(IHeliumDownloadPlugin heliumDownloadPlugin)
    {
        _heliumDownloadPlugin = heliumDownloadPlugin;
    }
    /// <summary>
    /// The capability properties are read-only pass-throughs that raise no notification, so a bound
    /// view only shows a changed plugin value after it re-reads the property.
    /// </summary>
    public string PluginName => _heliumDownloadPlugin.PluginName;
    public string Filename => _heliumDownloadPlugin.Filename;

    public bool SupportsArtistInformation => _heliumDownloadPlugin.SupportsArtistInformation;

    public bool SupportsArtistPicture => _heliumDownloadPlugin.SupportsArtistPicture;

    public bool SupportsAlbumPicture => _heliumDownloadPlugin.SupportsAlbumPicture;

    public bool SupportsConfig => _heliumDownloadPlugin.SupportsConfig;

    public bool SupportsTrackinfo => _heliumDownloadPlugin.SupportsTrackinfo;

    public bool SupportsLabelInformation => _heliumDownloadPlugin.SupportsLabelInformation;

    public bool SupportsLabelPicture => _heliumDownloadPlugin.SupportsLabelPicture;

    public bool SupportsLyrics => _heliumDownloadPlugin.SupportsLyrics;

    public bool PreferredForArtistInformation {
        get { return _heliumDownloadPlugin.PreferredForArtistInformation; }
        set
        {
            _heliumDownloadPlugin.PreferredForArtistInformation = value;
            // The notification comes after the write, so a view re-reading the property gets the
            // plugin's new value.
            RaisePropertyChanged();
        }
    }

    public bool PreferredForArtistPicture {
        get { return _heliumDownloadPlugin.PreferredForArtistPicture; }
        set
        {
            _heliumDownloadPlugin.PreferredForArtistPicture = value;
            RaisePropertyChanged();
        }
    }

    public bool PreferredForAlbumPicture {
        get { return _heliumDownloadPlugin.PreferredForAlbumPicture; }
        set
        {
            _heliumDownloadPlugin.PreferredForAlbumPicture = value;
            RaisePropertyChanged();
        }
    }

    public bool PreferredForTrackinfo
    {
        get { return _heliumDownloadPlugin.PreferredForTrackinfo; }
        set
        {
            _heliumDownloadPlugin.PreferredForTrackinfo = value;
            RaisePropertyChanged();
        }
    }

    public bool PreferredForLabelInformation {
        get { return _heliumDownloadPlugin.PreferredForLabelInformation; }
        set
        {
            _heliumDownloadPlugin.PreferredForLabelInformation = value;
            RaisePropertyChanged();
        }
    }

    public bool PreferredForLabelPicture {
        get { return _heliumDownloadPlugin.PreferredForLabelPicture; }
        set
        {
            _heliumDownloadPlugin.PreferredForLabelPicture = value;
            RaisePropertyChanged();
        }
    }

    public bool PreferredForLyrics
    {
        get { return _heliumDownloadPlugin.PreferredForLyrics; }
        set
        {
            _heliumDownloadPlugin.PreferredForLyrics = value;
            RaisePropertyChanged();
        }
    }

    public bool Disabled
    {
        get { return _heliumDownloadPlugin.Disabled; }
        set
        {
            _heliumDownloadPlugin.Disabled = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Exposes the wrapped plugin for callers that need members this wrapper does not pass through.
    /// </summary>
    public IHeliumDownloadPlugin HeliumDownloadPlugin => _heliumDownloadPlugin;

    /// <summary>
    /// Delegates entirely to the plugin, which decides what configuring means.
    /// </summary>
    public void ConfigurePlugin()
    {
        _heliumDownloadPlugin.ConfigurePlugin();
    }
}
