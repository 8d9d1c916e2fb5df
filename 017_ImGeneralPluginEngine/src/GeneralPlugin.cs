/*
 * Wraps one plugin assembly file. The engine sets Filename, PluginName and Author.
 * InitializePlugin then loads a fresh instance from that file, passes it the host and close
 * callback, and records whether it started. Close reaches the instance only after a successful
 * start, while OnEvent forwards events to it directly, so InitializePlugin must run first.
 */
using System;
using Helium.App.PluginEngines.GeneralPlugins.Interfaces;
using ImGeneralPluginEngine.Abstractions;
using NeonScripting;
using NeonScripting.Models;

namespace ImGeneralPluginEngine
{
    public class GeneralPlugin : IBrariRelGeneralPlugin
    {
        private IImGeneralPlugin _instance;

        /// <summary>
        /// Whether the plugin has been successfully initialized
        /// </summary>
        private bool _isStarted { get; set; }

        public string PluginName { get; set; }

        public string Filename { get; set; }

        public void InitializePlugin(INeonScriptHost host, Action<IImGeneralPlugin> pluginCloseAction)
        {
            // Creates a new instance from Filename on each call, separate from the one the engine
            // built to read the name and author, so Filename must be set first.
            _instance = LoaderHelper.GetPluginInstance<IImGeneralPlugin>(Filename);
            if (_instance != null)
            {
                try
                {
                    _instance.InitializePlugin(host, pluginCloseAction);
                    // Set only after the plugin's own initialization returns without throwing, so
                    // a plugin that failed to start is never asked to close.
                    this._isStarted = true;
                }
                catch
                {
                }
            }
        }

        public void Close()
        {
            if (!_isStarted)
                return;

            try
            {
                // Exceptions the plugin throws while closing are swallowed and never reach the
                // caller.
                _instance.ClosePlugin();
            }
            catch (Exception)
            {
            }
        }

        public void OnEvent(NeonScriptEventTypes eventType)
        {
            _instance.OnEvent(eventType);
        }

        public string Author { get; set; }
    }
}
