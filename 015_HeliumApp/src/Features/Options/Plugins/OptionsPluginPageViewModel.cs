/*
 * Backs the plugin options page by wrapping each available download plugin in an OptionsPagePlugin
 * and listing the album, artist and label picture scripts with their disabled state. On save it
 * writes the plugin order and the disabled script names back. Init fills Plugins and Scripts, so
 * it must run before the view binds and before SaveSettings, which enumerates both. Each
 * set-preferred command takes an OptionsPagePlugin as its parameter. For one kind of data, it
 * marks the plugins whose name matches as preferred and clears that flag on every other plugin.
 * The plugin order is persisted through the prioritized plugin loader and the disabled scripts
 * through HeliumGlobal.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers.View;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Helium.App.Features.Options.Plugins
{
    public class OptionsPluginPageViewModel : HeliumViewModelBase
    {
        /// <summary>
        /// Supplies AvailablePlugins for the list and performs the reload behind ReloadCommand.
        /// </summary>
        private readonly IHeliumDownloadPluginEngine _heliumDownloadPluginEngine;
        /// <summary>
        /// Only used on save, to persist the plugin list in its current order as the priority
        /// order.
        /// </summary>
        private readonly IPrioritizedPluginsLoader _pluginLoader;
        /// <summary>
        /// Drives ConfigureCommand's CanExecute and is the plugin ConfigureCommandExecute acts on.
        /// </summary>
        private OptionsPagePlugin _selectedPlugin;
        private ObservableCollection<OptionsPagePlugin> _plugins; 
        private ObservableCollection<OptionsPageScript> _scripts;
        public OptionsPluginPageViewModel(IHeliumDownloadPluginEngine heliumDownloadPluginEngine, IPrioritizedPluginsLoader pluginLoader)
        {
            _heliumDownloadPluginEngine = heliumDownloadPluginEngine;
            _pluginLoader = pluginLoader;
            SetPreferredAlbumPictureCommand = new RelayCommand(SetPreferredAlbumPictureCommandExecute, () => true);
            SetPreferredTrackinfoCommand = new RelayCommand(SetPreferredTrackinfoCommandExecute, () => true);
            SetPreferredArtistPictureCommand = new RelayCommand(SetPreferredArtistPictureCommandExecute, () => true);
            SetPreferredArtistInformationCommand = new RelayCommand(SetPreferredArtistInformationCommandExecute, () => true);
            SetPreferredLabelPictureCommand = new RelayCommand(SetPreferredLabelPictureCommandExecute, () => true);
            SetPreferredLabelInformationCommand = new RelayCommand(SetPreferredLabelInformationCommandExecute, () => true);
            SetPreferredLyricsCommand = new RelayCommand(SetPreferredLyricsCommandExecute, () => true);
            SetDisabledCommand = new RelayCommand(SetDisabledCommandExecute, () => true);
            ReloadCommand = new RelayCommand(ReloadCommandExecute, () => true);
            // Configure is enabled only when a plugin is selected and that plugin reports
            // SupportsConfig. The other commands are always executable and check their parameter
            // themselves instead.
            ConfigureCommand = new RelayCommand(ConfigureCommandExecute, () => SelectedPlugin != null && SelectedPlugin.SupportsConfig);
        }

        /// <summary>
        /// Every setter raises PropertyChanged, so assigning a whole new collection makes the bound
        /// list rebind.
        /// </summary>
        public ObservableCollection<OptionsPagePlugin> Plugins
        {
            get => _plugins;
            set
            {
                _plugins = value;
                RaisePropertyChanged(nameof(Plugins));
            }
        }

        public ObservableCollection<OptionsPageScript> Scripts
        {
            get => _scripts;
            set
            {
                _scripts = value;
                RaisePropertyChanged(nameof(Scripts));
            }
        }

        public OptionsPagePlugin SelectedPlugin
        {
            get => _selectedPlugin;
            set 
            {
                _selectedPlugin = value;
                RaisePropertyChanged(nameof(SelectedPlugin));
            }
        }

        public ICommand SetPreferredAlbumPictureCommand { get; set; }
        public ICommand SetPreferredTrackinfoCommand { get; set; }
        public ICommand SetPreferredArtistPictureCommand { get; set; }
        public ICommand SetPreferredArtistInformationCommand { get; set; }
        public ICommand SetPreferredLabelPictureCommand { get; set; }
        public ICommand SetPreferredLabelInformationCommand { get; set; }
        public ICommand SetPreferredLyricsCommand { get; set; }
        public ICommand ReloadCommand { get; set; }
        public ICommand ConfigureCommand { get; set; }
        public ICommand SetDisabledCommand { get; set; }


        public void SetPreferredAlbumPictureCommandExecute(object param)
        {
            // A parameter that is not an OptionsPagePlugin, null included, makes the command a
            // no-op and leaves all flags as they were.
            if (param is not OptionsPagePlugin plugin)
            {
                return;
            }

            // The existing wrappers are changed in place and put into a new collection, whose
            // assignment through the setter refreshes the view. Example: with plugins A, B, C and
            // B passed in, A and C get false and B gets true. Matching is by PluginName, so
            // wrappers sharing a name would all be set. Select keeps the order, so the saved
            // priority is unaffected.
            Plugins = Plugins
                .Select(z =>
                {
                    z.PreferredForAlbumPicture = z.PluginName == plugin.PluginName;
                    return z;
                }).ToObservableCollection();
        }

        public void SetPreferredTrackinfoCommandExecute(object param)
        {
            if (param is not OptionsPagePlugin plugin)
            {
                return;
            }

            // Same single-choice pattern for track info; only this flag changes, and each
            // wrapper's other preferences are kept.
            Plugins = Plugins
                .Select(z =>
                {
                    z.PreferredForTrackinfo = z.PluginName == plugin.PluginName;
                    return z;
                }).ToObservableCollection();
        }

        public void SetPreferredArtistPictureCommandExecute(object param)
        {
            if (param is not OptionsPagePlugin plugin)
            {
                return;
            }

            Plugins = Plugins
                .Select(z =>
                {
                    z.PreferredForArtistPicture = z.PluginName == plugin.PluginName;
                    return z;
                }).ToObservableCollection();
        }

        public void SetPreferredArtistInformationCommandExecute(object param)
        {
            if (param is not OptionsPagePlugin plugin)
            {
                return;
            }

            // Same pattern for artist information; the other preference flags are not touched.
            Plugins = Plugins
                .Select(z =>
                {
                    z.PreferredForArtistInformation = z.PluginName == plugin.PluginName;
                    return z;
                }).ToObservableCollection();
        }

        public void SetPreferredLabelPictureCommandExecute(object param)
        {
            if (param is not OptionsPagePlugin plugin)
            {
                return;
            }

            Plugins = Plugins.Select(z =>
            {
                z.PreferredForLabelPicture = z.PluginName == plugin.PluginName;
                return z;
            }).ToObservableCollection();
        }

        public void SetPreferredLabelInformationCommandExecute(object param)
        {
            if (param is not OptionsPagePlugin plugin)
            {
                return;
            }

            Plugins = Plugins
                .Select(z =>
                {
                    z.PreferredForLabelInformation = z.PluginName == plugin.PluginName;
                    return z;
                }).ToObservableCollection();
        }

        public void SetPreferredLyricsCommandExecute(object param)
        {
            if (param is not OptionsPagePlugin plugin)
            {
                return;
            }

            // Same pattern for lyrics, the last of the seven preference flags handled this way.
            Plugins = Plugins
                .Select(z =>
                {
                    z.PreferredForLyrics = z.PluginName == plugin.PluginName;
                    return z;
                }).ToObservableCollection();
        }

        public static void SetDisabledCommandExecute(object param)
        {
        }

        public void ReloadCommandExecute(object param)
        {
            ReloadPlugins();
        }

        public void ConfigureCommandExecute(object param)
        {
            try
            {
                // With no selection this does nothing. A plugin whose ConfigurePlugin throws
                // NotImplementedException leaves the page as it was, and any other exception
                // reaches the caller.
                SelectedPlugin?.ConfigurePlugin();
            }
            catch (NotImplementedException)
            {
            }
        }

        /// <summary>
        /// Requires Init to have run; otherwise Plugins and Scripts are null and the enumeration
        /// throws.
        /// </summary>
        public void SaveSettings()
        {
            // The order in which Plugins currently holds the wrappers is what gets saved as the
            // priority order.
            _pluginLoader.SavePrioritizedPlugins(Plugins.Select(z => z.HeliumDownloadPlugin).ToList());
            // The stored array is rebuilt from scratch from the scripts currently marked Disabled,
            // so stored names that match no listed script are not kept.
            var disabledScripts = new List<string>();
            foreach (var script in Scripts)
            {
                if (script.Disabled)
                {
                    disabledScripts.Add(script.Filename);
                }
            }

            HeliumGlobal.Instance.DisabledPictureScripts = disabledScripts.ToArray();
        }

        private void ReloadPlugins()
        {
            _heliumDownloadPluginEngine.ReloadPlugins();
            // New wrappers replace the old ones. SelectedPlugin is not reset and may still refer
            // to a wrapper that is no longer in the list.
            Plugins = _heliumDownloadPluginEngine.AvailablePlugins
                .Select(z =>
                {
                    return new OptionsPagePlugin(z);
                }).ToObservableCollection();
        }

        public void Init()
        {
            // Resolved through the service locator rather than injected like the other two
            // dependencies.
            ITagDownloaderEngine heliumTagDownloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
            
            Plugins = _heliumDownloadPluginEngine.AvailablePlugins
                .Select(z =>
                {
                    return new OptionsPagePlugin(z);
                }).ToObservableCollection();

            // Each dictionary key becomes a script's Filename and its value the ScriptName shown
            // on the page.
            Dictionary<string, string> albumPictureScripts = heliumTagDownloaderEngine.GetAllScripts(ScriptType.ScriptTypeAlbumPicture, false);
            Dictionary<string, string> artistPictureScripts = heliumTagDownloaderEngine.GetAllScripts(ScriptType.ScriptTypeArtistPicture, false);
            Dictionary<string, string> labelPictureScripts = heliumTagDownloaderEngine.GetAllScripts(ScriptType.ScriptTypeLabelPicture, false);

            var scriptsList = new List<OptionsPageScript>();

            foreach (var script in albumPictureScripts)
            {
                // The comparison ignores letter case, so a stored name differing only in case
                // still marks the script disabled. DisabledPictureScripts must not be null here.
                scriptsList.Add(new OptionsPageScript()
                {
                    Disabled = HeliumGlobal.Instance.DisabledPictureScripts.Contains(script.Key, StringComparer.InvariantCultureIgnoreCase),
                    Filename = script.Key,
                    ScriptName = script.Value,
                    ScriptType = ScriptType.ScriptTypeAlbumPicture
                });
            }

            foreach (var script in artistPictureScripts)
            {
                scriptsList.Add(new OptionsPageScript()
                {
                    Disabled = HeliumGlobal.Instance.DisabledPictureScripts.Contains(script.Key, StringComparer.InvariantCultureIgnoreCase),
                    Filename = script.Key,
                    ScriptName = script.Value,
                    ScriptType = ScriptType.ScriptTypeArtistPicture
                });
            }

            foreach (var script in labelPictureScripts)
            {
                scriptsList.Add(new OptionsPageScript()
                {
                    Disabled = HeliumGlobal.Instance.DisabledPictureScripts.Contains(script.Key, StringComparer.InvariantCultureIgnoreCase),
                    Filename = script.Key,
                    ScriptName = script.Value,
                    ScriptType = ScriptType.ScriptTypeLabelPicture
                });
            }

            // Scripts appear grouped as album, then artist, then label, each group in its
            // dictionary's enumeration order.
            Scripts = new(scriptsList);
        }
    }

}
