/*
 * Keeps a static list of the names of running general plugins and drives their lifecycle. Starting
 * a plugin loads the current track, album and artist selection into the shared script host,
 * records the plugin's name, and initializes the plugin with a callback that removes that name
 * when the plugin reports closing. NotifyGeneralPlugins forwards events only to plugins whose
 * names are in the list, and CloseAnyRunningPlugins asks each of them to close.
 */
using NeonScripting.Models;
using System;
using System.Collections.Generic;
using Helium.App.Classes.Scripting;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.GeneralPlugins.Interfaces;
using NeonScripting;
using ImGeneralPluginEngine.Abstractions;
using System.Linq;

namespace Helium.App.Helpers
{
    public static class GeneralPluginHelper
    {
        /// <summary>
        /// Names are matched against PluginName with case-sensitive Equals. An entry is added on
        /// every InternalStartGeneralPlugin call, but only StartGeneralPluginByIndex checks for an
        /// existing entry first.
        /// </summary>
        private static readonly List<string> _activePlugins = new();

        public static void StartMiniplayer()
        {
            // Exact, case-sensitive match on the name; when no plugin matches, nothing starts.
            var plugin = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>()
                .AvailablePlugins
                .FirstOrDefault(x => x.PluginName.Equals("Mini player"));

            if (plugin == null)
                return;

            InternalStartGeneralPlugin(plugin);
        }

        public static void StartGeneralPluginByIndex(int pluginIndex)
        {
            var pluginEngine = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>();
            // pluginIndex is not range-checked here before indexing.
            var plugin = pluginEngine.AvailablePlugins[pluginIndex];

            if (null != _activePlugins.FirstOrDefault(x => x == plugin.PluginName))
                return;

            InternalStartGeneralPlugin(plugin);
        }

        public static void CloseAnyRunningPlugins()
        {
            var pluginEngine = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>();

            // Loops over a copy, so the list can change while plugins close; each failure is
            // logged and the remaining plugins are still closed.
            foreach (var plugin in _activePlugins.ToList())
            {
                try
                {
                    pluginEngine.AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals(plugin))?.Close();
                }
                catch (Exception err)
                {
                    ServiceLocator.Instance.Log.Error($"ClosePluginError: {err.Message}");
                }
            }
        }

        public static void NotifyGeneralPlugins(NeonScriptEventTypes eventType)
        {
            var pluginEngine = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>();

            foreach (var plugin in _activePlugins)
            {
                var activePlugin =
                    pluginEngine.AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals(plugin));

                if (null != activePlugin)
                {
                    // Names with no matching available plugin are skipped silently.
                    var index = pluginEngine.AvailablePlugins.IndexOf(activePlugin);
                    if (index != -1)
                        pluginEngine.AvailablePlugins[index].OnEvent(eventType);
                }
            }
        }

        public static void InternalStartGeneralPlugin(IBrariRelGeneralPlugin plugin)
        {
            var x = ServiceLocator.Instance.Resolve<INeonScriptHost>();
            // The concrete type is needed for the setters below, while the plugin receives the
            // interface instance x.
            var scriptHost = (NeonScriptHost)x;
            var selectedFilesLocator = ServiceLocator.Instance.SelectedFilesLocator;

            var tracks = new List<NeonScriptTrack>();
            if (null != selectedFilesLocator?.Tracks)
            {
                foreach (var track in selectedFilesLocator.Tracks)
                {
                    tracks.Add(track.ToScriptTrack());
                }
            }

            var albums = new List<NeonScriptAlbum>();
            if (null != selectedFilesLocator && null != selectedFilesLocator.Albums)
            {
                foreach (var album in selectedFilesLocator.Albums)
                {
                    // Each album and artist is cast to the Helium type, so any other
                    // implementation throws InvalidCastException.
                    albums.Add(((HeliumAlbum)album).ToScriptAlbum());
                }
            }
            scriptHost.SetAlbums(albums);

            var artists = new List<NeonScriptArtist>();
            if (null != selectedFilesLocator && null != selectedFilesLocator.Artists)
            {
                foreach (var artist in selectedFilesLocator.Artists)
                {
                    artists.Add(((HeliumArtist)artist).ToScriptArtist());
                }
            }
            scriptHost.SetArtists(artists);

            // Without a selected album, SelectedAlbum keeps whatever value the host already had.
            var scriptAlbum = (HeliumAlbum)selectedFilesLocator?.SelectedAlbum;
            if (null != scriptAlbum)
                scriptHost.SelectedAlbum = scriptAlbum.ToScriptAlbum();

            // Tracks are pushed to the host last, after albums, artists and the selected album.
            scriptHost.SetTracks(tracks);
            
            try
            {
                // The name is recorded before initialization, so an exception from
                // InitializePlugin is swallowed below and leaves the name in the list. The
                // callback removes the first entry equal to the invocator's Name.
                _activePlugins.Add(plugin.PluginName);
                plugin.InitializePlugin(x, pluginInvocator =>
                {
                    var plugin = _activePlugins.FirstOrDefault(x => x.Equals(pluginInvocator.Name));
                    if (null != plugin)
                        _activePlugins.Remove(plugin);
                });
            }
            catch
            {
                // Ignore error about cross thread issues
            }
        }
    }
}
