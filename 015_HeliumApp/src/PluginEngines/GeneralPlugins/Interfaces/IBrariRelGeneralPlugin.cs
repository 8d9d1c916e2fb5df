/*
 * General plugin contract exposing name, filename and author. It is initialised with a script host
 * and a close callback, receives script event types through OnEvent, and has an explicit Close.
 */
using ImGeneralPluginEngine.Abstractions;
using NeonScripting;
using NeonScripting.Models;
using System;

namespace Helium.App.PluginEngines.GeneralPlugins.Interfaces;

public interface IBrariRelGeneralPlugin
{
    string PluginName { get; }
    string Filename { get; }

    void InitializePlugin(INeonScriptHost host, Action<IImGeneralPlugin> PluginCloseAction);
    void Close();
    void OnEvent(NeonScriptEventTypes eventType);
    string Author { get; }
}
