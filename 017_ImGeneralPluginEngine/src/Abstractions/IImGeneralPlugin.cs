using System;
using NeonScripting;
using NeonScripting.Models;

namespace ImGeneralPluginEngine.Abstractions
{
    /// <summary>
    /// A general plug-in: the engine finds it by this interface's name in a DLL of the plug-ins folder,
    /// reads its name and author, and starts it with the script host and an action the plug-in calls
    /// when it closes.
    /// </summary>
    public interface IImGeneralPlugin
    {
        string Name { get; }

        string Author { get; }

        void InitializePlugin(INeonScriptHost host, Action<IImGeneralPlugin> pluginCloseAction);

        void ClosePlugin();

        void OnEvent(NeonScriptEventTypes eventType);
    }
}
