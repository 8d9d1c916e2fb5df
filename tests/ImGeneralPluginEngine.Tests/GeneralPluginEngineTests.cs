/*
 * Builds a throwaway plug-ins folder for each test and points the engine at it. The test class
 * serves as the engine's settings through PluginsPath. TestPlugin records every constructor and
 * method call in a static list, so each test can compare the exact order of calls. The constructor
 * resets that list and the failure flag because static state outlives each test instance. The
 * tests cover listing and lifecycle, a plug-in that throws on start, a missing folder and a file
 * that is not an assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helium.App.PluginEngines.GeneralPlugins.Interfaces;
using ImGeneralPluginEngine.Abstractions;
using NeonScripting;
using NeonScripting.Models;

namespace ImGeneralPluginEngine.Tests
{
    /// <summary>
    /// The engine loads a plug-ins folder holding this test assembly (whose <see cref="TestPlugin"/> is a
    /// general plug-in), the engine's own DLL and a library without plug-ins, and starts, notifies and
    /// closes the plug-in as the desktop's GeneralPluginHelper does.
    /// </summary>
    public sealed class GeneralPluginEngineTests : IDisposable, IImGeneralPluginSettings
    {
        /// <summary>
        /// The GUID suffix gives each test instance its own folder; Dispose deletes it along with
        /// everything copied in.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "generalplugins_" + Guid.NewGuid().ToString("N"));

        public GeneralPluginEngineTests()
        {
            Directory.CreateDirectory(_folder);
            // Copies the test assembly, the engine's assembly and the scripting assembly from
            // their built locations, so the engine finds the plug-in and its references in one
            // folder.
            foreach (var assembly in new[] { typeof(TestPlugin).Assembly, typeof(GeneralPlugin).Assembly, typeof(INeonScriptHost).Assembly })
                File.Copy(assembly.Location, Path.Combine(_folder, Path.GetFileName(assembly.Location)));
            TestPlugin.Calls.Clear();
            TestPlugin.FailToStart = false;
        }

        /// <summary>
        /// Each test sets this before constructing an engine that takes this object as its
        /// settings.
        /// </summary>
        public string PluginsPath { get; private set; }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PluginsFolder_ListsThePluginAndStartsNotifiesAndClosesIt()
        {
            PluginsPath = _folder;
            IImGeneralPluginEngine engine = new ImGeneralPluginEngine(this);

            // Exactly one plug-in must be listed, even though the folder also holds two other
            // assemblies.
            var plugin = Assert.Single(engine.AvailablePlugins);
            Assert.Equal("Test plug-in", plugin.PluginName);
            Assert.Equal("Helium tests", plugin.Author);
            Assert.Equal(Path.Combine(_folder, "ImGeneralPluginEngine.Tests.dll"), plugin.Filename);

            var closed = new List<string>();
            plugin.InitializePlugin(null, p => closed.Add(p.Name));
            plugin.OnEvent(NeonScriptEventTypes.MusicStopped);
            plugin.Close();

            // Two "ctor" entries must precede "init", then the event name from OnEvent, and then
            // "close" from ClosePlugin.
            Assert.Equal(new[] { "ctor", "ctor", "init", "MusicStopped", "close" }, TestPlugin.Calls);
            // TestPlugin calls the close action with itself during init, so its Name ends up in
            // closed.
            Assert.Equal(new[] { "Test plug-in" }, closed);
        }

        [Fact]
        public void PluginThatFailedToStart_IsNotAskedToClose_AndAMissingFolderListsNothing()
        {
            PluginsPath = _folder;
            var plugin = new ImGeneralPluginEngine(this).AvailablePlugins.Single();
            // Set after listing, so only InitializePlugin throws. The wrapper's call returns
            // normally, and Close must then not reach ClosePlugin.
            TestPlugin.FailToStart = true;

            plugin.InitializePlugin(null, p => { });
            plugin.Close();

            Assert.DoesNotContain("close", TestPlugin.Calls);

            PluginsPath = Path.Combine(_folder, "missing");
            // A folder that does not exist gives an empty list rather than an exception.
            Assert.Empty(new ImGeneralPluginEngine(this).AvailablePlugins);
        }

        [Fact]
        public void FileThatIsNotAnAssembly_IsSkipped_AndThePluginIsStillListed()
        {
            // A file named .dll that holds plain text must be skipped while the real plug-in is
            // still loaded.
            File.WriteAllText(Path.Combine(_folder, "native.dll"), "not a .NET library");
            PluginsPath = _folder;

            Assert.Equal("Test plug-in", Assert.Single(new ImGeneralPluginEngine(this).AvailablePlugins).PluginName);
        }
    }

    public sealed class TestPlugin : IImGeneralPlugin
    {
        /// <summary>
        /// Static, so calls on instances the engine creates are visible to the test. The test class
        /// constructor clears it.
        /// </summary>
        internal static readonly List<string> Calls = new List<string>();
        internal static bool FailToStart;

        public TestPlugin()
        {
            Calls.Add("ctor");
        }

        public string Name => "Test plug-in";

        public string Author => "Helium tests";

        public void InitializePlugin(INeonScriptHost host, Action<IImGeneralPlugin> pluginCloseAction)
        {
            // Throws before recording "init" or calling the close action.
            if (FailToStart)
                throw new InvalidOperationException("no window");
            Calls.Add("init");
            pluginCloseAction(this);
        }

        public void ClosePlugin() => Calls.Add("close");

        public void OnEvent(NeonScriptEventTypes eventType) => Calls.Add(eventType.ToString());
    }
}
