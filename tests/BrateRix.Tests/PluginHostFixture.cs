using System;
using System.IO;
using System.Reflection;
using BrateRix;
using BrateRix.Abstractions.Helpers;
using BrateRix.Abstractions.Interfaces;
using MusicServices.StandIn;

namespace BrateRix.Tests
{
    /// <summary>
    /// Does the host's part once for all tests: starts the stand-in music services on loopback and
    /// points the plug-ins at them, copies the built plug-in assemblies into a temp plug-ins folder,
    /// lets the runtime resolve assemblies from that folder and loads it through PluginEngine.
    /// </summary>
    public sealed class PluginHostFixture : IDisposable
    {
        public PluginHostFixture()
        {
            Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "braterix-tests-" + Guid.NewGuid().ToString("N"))).FullName;
            DataPath = Path.Combine(AppContext.BaseDirectory, "TestData");
            string baseUrl = StandInServer.Start(DataPath);
            foreach (string name in new[] { "HELIUM_DISCOGS_URL", "HELIUM_MUSICBRAINZ_URL", "HELIUM_COVERARTARCHIVE_URL", "HELIUM_APISEEDS_URL", "HELIUM_LYRICWIKI_URL", "HELIUM_SPOTIFY_URL" })
            {
                Environment.SetEnvironmentVariable(name, baseUrl);
            }

            PluginsPath = Directory.CreateDirectory(Path.Combine(Root, "plugins")).FullName;
            foreach (string dll in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "plugins"), "*.dll"))
            {
                File.Copy(dll, Path.Combine(PluginsPath, Path.GetFileName(dll)));
            }

            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromPluginsFolder;
            Engine = new PluginEngine(new EngineSettings { PluginsPath = PluginsPath });
            EngineTempPath = PluginPathHelper.TempPath;
            EngineSettingsPath = PluginPathHelper.SettingsPath;

            // The tests keep the plug-ins' files in their own temp folders.
            PluginPathHelper.TempPath = Directory.CreateDirectory(Path.Combine(Root, "temp")).FullName;
            PluginPathHelper.SettingsPath = NewSettingsFolder();
        }

        public PluginEngine Engine { get; }

        public string Root { get; }

        public string DataPath { get; }

        public string PluginsPath { get; }

        /// <summary>The folders the engine gave PluginPathHelper when it was created.</summary>
        public string EngineTempPath { get; }

        public string EngineSettingsPath { get; }

        public string NewSettingsFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, "settings-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private Assembly ResolveFromPluginsFolder(object sender, ResolveEventArgs args)
        {
            string path = Path.Combine(PluginsPath, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveFromPluginsFolder;
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private class EngineSettings : IPluginEngineSettings
        {
            public string PluginsPath { get; set; }
        }
    }
}
