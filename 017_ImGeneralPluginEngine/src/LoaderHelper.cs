/*
 * Loads an assembly from a file path and scans its types for a concrete class that implements an
 * interface named IImGeneralPlugin. IsValidPlugin only reports whether such a class exists.
 * GetPluginInstance creates one with its parameterless constructor. Each call repeats the load and
 * the scan.
 */
using System;
using System.Reflection;
using ImGeneralPluginEngine.Abstractions;

namespace ImGeneralPluginEngine
{
    public static class LoaderHelper
    {
        public static bool IsValidPlugin(string filename)
        {
            return SupportsType(filename, nameof(IImGeneralPlugin));
        }

        private static bool SupportsType(string fileName, string typeToLoad)
        {
            // GetAssemblyName throws BadImageFormatException for a file that is not a .NET
            // assembly; the engine catches this.
            var assembly = Assembly.Load(AssemblyName.GetAssemblyName(fileName));
            if (assembly != null)
            {
                var pluginTypes = assembly.GetTypes();

                foreach (var type in pluginTypes)
                {
                    // Interfaces and abstract classes cannot be instantiated, so only concrete
                    // types count.
                    if (type.IsInterface || type.IsAbstract)
                        continue;

                    if (type.GetInterface(typeToLoad) != null)
                        return true;
                }
            }
            return false;
        }

        public static T GetPluginInstance<T>(string filename)
        {
            var baseType = string.Empty;
            if (typeof(T) == typeof(IImGeneralPlugin))
            {
                baseType = nameof(IImGeneralPlugin);
            }

            var assembly = Assembly.Load(AssemblyName.GetAssemblyName(filename));
            if (assembly != null)
            {
                var pluginTypes = assembly.GetTypes();

                foreach (var type in pluginTypes)
                {
                    if (type.IsInterface || type.IsAbstract)
                        continue;

                    // The first concrete match in GetTypes order is instantiated, and a type
                    // without a parameterless constructor makes Activator.CreateInstance throw.
                    if (type.GetInterface(baseType) != null)
                        return (T)Activator.CreateInstance(type);
                }
            }
            // With no match, this returns null for a reference type T.
            return default(T);
        }
    }
}
