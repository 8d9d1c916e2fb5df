/*
 * Starts, notifies and closes general plugins resolved from the plugin engine, keeping track of
 * them by name in one shared static list. InternalStartGeneralPlugin loads the current selection
 * into the script host and records the plugin's name. It then initializes the plugin with a
 * callback that removes that name when the plugin reports closing. StartGeneralPluginByIndex skips
 * names already recorded, NotifyGeneralPlugins forwards events to the recorded names, and
 * CloseAnyRunningPlugins asks each one to close while leaving removal to that callback.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.App.Classes.Scripting;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.GeneralPlugins.Interfaces;
using ImGeneralPluginEngine.Abstractions;
using NeonScripting;
using NeonScripting.Models;
using Helium.App.Classes;
using HeliumAlbum = Helium.Models.HeliumAlbum;

namespace Helium.App.Helpers;

public static class GeneralPluginHelper
{
    /// <summary>
    /// Unlike StartGeneralPluginByIndex, this does not check _activePlugins, so a second call
    /// records the name again.
    /// </summary>
    public static void StartMiniplayer()
    {
        var generalPluginEngine = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>();
        var miniPlayerPlugin = generalPluginEngine.AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals("Mini player"));
        if (miniPlayerPlugin == null)
        {
            return;
        }

        InternalStartGeneralPlugin(miniPlayerPlugin);
    }

    /// <summary>
    /// Holds one entry per start; entries leave only through a plugin's close callback.
    /// </summary>
    private static readonly List<string>  _activePlugins = new List<string>();
        
    public static void StartGeneralPluginByIndex(int pluginIndex)
    {
        var generalPluginEngine = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>();
            
        // pluginIndex is used directly as an index into AvailablePlugins with no range check.
        var pluginItem = generalPluginEngine.AvailablePlugins[pluginIndex];

        // A plugin whose name is already recorded is not started again, and no message is shown.
        var exists = _activePlugins.FirstOrDefault(x => x == pluginItem.PluginName);
        if (exists != null)
        {
            return;
        }

        InternalStartGeneralPlugin(pluginItem);
    }

    public static void CloseAnyRunningPlugins()
    {
        var generalPluginEngine = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>();
            
        // Names are not removed here. Closing relies on each plugin's close callback, which
        // removes its entry while this loop iterates a copy of the list.
        foreach (var plugin in _activePlugins.ToList())
        {
            try
            {
                // Names with no matching plugin are skipped, and each failure is logged so the
                // remaining plugins still get their close request.
                generalPluginEngine.AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals(plugin))?.Close();
            }
            catch (System.Exception ex)
            {
                ServiceLocator.Instance.Log.Error("ClosePluginError: " + ex.Message);
            }
        }
    }

    public static void NotifyGeneralPlugins(NeonScriptEventTypes eventType)
    {
        var generalPluginEngine = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>();

        // A name recorded twice sends the event twice to the same plugin.
        foreach (var plugin in _activePlugins)
        {
            var pluginRef = generalPluginEngine.AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals(plugin));
            if (pluginRef != null)
            {
                var pluginIndex = generalPluginEngine.AvailablePlugins.IndexOf(pluginRef);
                if (pluginIndex != -1)
                {
                    generalPluginEngine.AvailablePlugins[pluginIndex].OnEvent(eventType);
                }
            }
        }
    }

    public static void InternalStartGeneralPlugin(IBrariRelGeneralPlugin plugin)
    {
        var scriptHost = ServiceLocator.Instance.Resolve<INeonScriptHost>();
        // The direct cast throws if the resolved host is another implementation, and it is needed
        // to reach SetAlbums, SetArtists and SetTracks.
        var heliumHost = (NeonScriptHost)scriptHost;

        // With no locator, empty lists are still set, so the host does not keep an earlier
        // selection.
        var sl = ServiceLocator.Instance.SelectedFilesLocator;

        // Get a list of selected tracks as script tracks
        var scriptHostTracks = new List<NeonScriptTrack>();
        if (sl?.Tracks != null)
        {
            foreach (var item in sl.Tracks)
            {
                scriptHostTracks.Add(HeliumTrackConverter.ToScriptTrack(item));
            }
        }

        var albums = new List<NeonScriptAlbum>();
            
        if (sl != null && sl.Albums != null)
        {
            foreach (var a in sl.Albums)
            {
                albums.Add(((HeliumAlbum)a).ToScriptAlbum());
            }
        }
            
        heliumHost.SetAlbums(albums);

        var artists = new List<NeonScriptArtist>();
            
        if (sl != null && sl.Artists != null)
        {
            foreach (var artist in sl.Artists)
            {
                artists.Add(((HeliumArtist)artist).ToScriptArtist());
            }
        }
            
        heliumHost.SetArtists(artists);

        // The host's SelectedAlbum is assigned only when one is selected; otherwise its previous
        // value remains.
        var selectedAlbum = (HeliumAlbum?)sl?.SelectedAlbum;
        if (selectedAlbum != null)
        {
            heliumHost.SelectedAlbum = selectedAlbum.ToScriptAlbum();
        }

        heliumHost.SetTracks(scriptHostTracks);

        try
        {
            // Recorded before InitializePlugin so a close callback fired during initialization can
            // find the name; if initialization throws, the empty catch leaves the name recorded.
            _activePlugins.Add(plugin.PluginName);
                
            plugin.InitializePlugin(scriptHost, (pluginInvocator) =>
            {
                // Matches on the name the plugin reports and removes only the first matching
                // entry.
                var pluginRef = _activePlugins.FirstOrDefault(x => x.Equals(pluginInvocator.Name));
                if (pluginRef != null)
                {
                    _activePlugins.Remove(pluginRef);
                }
            });
        }
        catch
        {
        } 
    }
}
