/*
 * Finds and creates plug-in classes inside a .NET assembly file by matching interface names held
 * as strings in PluginConstants. Every Supports/IsValid check and every GetPluginInstance call
 * resolves the file's assembly name, loads it and walks all its types again, so nothing is cached
 * here. Only concrete classes count: interfaces and abstract types are skipped, and the first
 * class in GetTypes order that implements the named interface wins. A file that is not an assembly
 * throws BadImageFormatException, a type that fails to load throws ReflectionTypeLoadException,
 * and both reach the caller.
 */
using System;
using System.Reflection;
using BrateRix.Abstractions.Interfaces;

namespace BrateRix.Helpers
{
    public static class LoaderHelper
    {

        /// <summary>
        /// True only when some concrete class implements an interface named as PLUGIN_BASE_NAME;
        /// the other checks below are separate scans, so their flags need not refer to the same
        /// class.
        /// </summary>
        public static bool IsValidPlugin(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_BASE_NAME);
        }

        public static bool SupportsConfiguration(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_CONFIG_TYPE_NAME);
        }

        public static bool SupportsArtistInformation(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_ARTIST_TYPE_NAME);
        }

        public static bool SupportsArtistPicture(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_ARTIST_PICTURE_TYPE_NAME);
        }

        public static bool SupportsAlbumPicture(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_ALBUM_PICTURE_TYPE_NAME);
        }

        public static bool SupportsTrackinfo(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_TRACKINFO_NAME);
        }

        public static bool SupportsLabelInformation(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_LABEL_TYPE_NAME);
        }

        public static bool SupportsLabelPicture(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_LABEL_PICTURE_TYPE_NAME);
        }

        public static bool SupportsLyrics(string filename)
        {
            return supportsType(filename, PluginConstants.PLUGIN_LYRICS_TYPE_NAME);
        }
 
        /// <summary>
        /// Lookup is by interface name through Type.GetInterface rather than by Type identity, so a
        /// class counts if it implements any interface that carries that name.
        /// </summary>
        private static bool supportsType(string fileName, string typeToLoad)
        {
            var examplesDirectorySafeName = AssemblyName.GetAssemblyName(fileName);
            var assembly = Assembly.Load(examplesDirectorySafeName);
            if (assembly != null)
            {
                var allTypes = assembly.GetTypes();
                foreach (var type in allTypes)
                {
                    if (type.IsInterface || type.IsAbstract)
                    {
                        continue;
                    }
                    if (type.GetInterface(typeToLoad) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps T to its interface-name constant, then creates the first matching concrete class
        /// through Activator.CreateInstance with its parameterless constructor; default(T), which
        /// is null for these interfaces, comes back when no class matches.
        /// </summary>
        public static T GetPluginInstance<T>(string filename)
        {
            var typeToLoad = string.Empty;
            if (typeof(T) == typeof(IPlugin))
                typeToLoad = PluginConstants.PLUGIN_BASE_NAME;
            else if (typeof(T) == typeof(IPluginConfig))
                typeToLoad = PluginConstants.PLUGIN_CONFIG_TYPE_NAME;
            else if (typeof(T) == typeof(IArtistPlugin))
                typeToLoad = PluginConstants.PLUGIN_ARTIST_TYPE_NAME;
            else if (typeof(T) == typeof(IArtistPicture))
                typeToLoad = PluginConstants.PLUGIN_ARTIST_PICTURE_TYPE_NAME;
            else if (typeof(T) == typeof(IAlbumPicture))
                typeToLoad = PluginConstants.PLUGIN_ALBUM_PICTURE_TYPE_NAME;
            else if (typeof(T) == typeof(ITrackInformationPlugin))
                typeToLoad = PluginConstants.PLUGIN_TRACKINFO_NAME;
            else if (typeof(T) == typeof(ILabelPlugin))
                typeToLoad = PluginConstants.PLUGIN_LABEL_TYPE_NAME;
            else if (typeof(T) == typeof(ILabelPicture))
                typeToLoad = PluginConstants.PLUGIN_LABEL_PICTURE_TYPE_NAME;
            else if (typeof(T) == typeof(ILyrics))
                typeToLoad = PluginConstants.PLUGIN_LYRICS_TYPE_NAME;
            var examplesDirectorySafeName = AssemblyName.GetAssemblyName(filename);
            var assembly = Assembly.Load(examplesDirectorySafeName);
            if (assembly != null)
            {
                var allTypes = assembly.GetTypes();
                foreach (var type in allTypes)
                {
                    if (type.IsInterface || type.IsAbstract)
                    {
                        continue;
                    }
                    if (type.GetInterface(typeToLoad) != null)
                    {
                        // Because matching is by name, this cast is where a same-named interface
                        // from a different assembly surfaces as InvalidCastException, which
                        // LoadAvailablePlugins treats as a skipped file.
                        return (T) Activator.CreateInstance(type);
                    }
                }
            }
            return default(T);
        }
    }
}
