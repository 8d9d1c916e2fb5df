/*
 * Lists NeonScripts for a folder browser and extracts metadata from compiled C# scripts.
 * GetScriptsInFolder reads each top-level .json file as a metadata record. The private helpers
 * compile a C# source file with CS-Script's Roslyn evaluator and look for a ScriptInfo type with a
 * static Metadata property. When that value is not a NeonScriptMetadata, it is mapped by property
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using NeonScripting;
using NeonScripting.Models;
using CSScriptLib;
using Helium.App.Models.Helpers;
using Helium.App.Types;

namespace Helium.App.Features.Scripting
{
    /// <summary>
    /// Class to load NeonScripts from disk on demand
    /// </summary>
    public class ScriptLoadingHelper : IScriptLoadingHelper
    {
        /// <inheritdoc />
        public IEnumerable<ScriptContainer> GetScriptsInFolder(string folder)
        {
            var returnList = new List<ScriptContainer>();

            var dirs = Directory.GetDirectories(folder);

            if (!folder.Equals(TalrofenHelpers.AppScriptsFolder, StringComparison.InvariantCultureIgnoreCase))
                returnList.Add(new ScriptContainer() { DisplayName = "..", IsDirectory = true, FullPath = Directory.GetParent(folder).FullName });

            foreach (var dir in dirs)
            {
                returnList.Add(new ScriptContainer() { DisplayName = Path.GetFileName(dir), FullPath= Path.Combine(folder, dir), IsDirectory = true });
            }

            foreach (var file in Directory.GetFiles(folder, "*.json", SearchOption.TopDirectoryOnly))
            {
                NeonScriptMetadata metadata;
                try
                {
                    // Uses default options, so the property names in the file must match the
                    // metadata property names' case.
                    metadata = JsonSerializer.Deserialize<NeonScriptMetadata>(File.ReadAllText(file));
                }
                catch (JsonException)
                {
                    // Malformed JSON is skipped. Other errors, such as a file that cannot be read,
                    // are not caught here and end the listing.
                    continue;
                }
                // A file holding only the JSON literal null deserializes to null and is skipped as
                // well.
                if (metadata == null)
                    continue;
                metadata.Filename = file;
                // Unlike folder entries, FullPath is not set here; the path travels in
                // metadata.Filename.
                returnList.Add(new ScriptContainer() { DisplayName = metadata.ScriptName, NeonScriptMetadata = metadata });
            }

            return returnList;
        }

        private NeonScriptMetadata VerifyCsScript(string filename)
        {
            var code = File.ReadAllText(filename);

            // The two referenced assemblies let the script compile against the host interface and
            // the metadata type. Compile errors are not caught in this method.
            var asm = CSScript.RoslynEvaluator
                .ReferenceAssemblyOf<INeonScriptHost>()
                .ReferenceAssembly(typeof(NeonScriptMetadata).Assembly)
                .CompileCode(code);

            return TryGetScriptMetadata(asm);
        }

        private static NeonScriptMetadata TryGetScriptMetadata(Assembly asm)
        {
            // look for a type named ScriptInfo
            var t = asm.GetTypes().FirstOrDefault(t => t.Name == "ScriptInfo");
            if (t == null)
                return null;

            // The property must be public and static, and it is read with a null target.
            var prop = t.GetProperty(
                "Metadata",
                BindingFlags.Public | BindingFlags.Static);

            if (prop == null)
                return null;

            var value = prop.GetValue(null);

            // Values of any other type go through MapIfCompatible, which copies properties by
            // name.
            if (value is NeonScriptMetadata metadata)
                return metadata;

            return MapIfCompatible(value);
        }

        static NeonScriptMetadata MapIfCompatible(object value)
        {
            if (value == null)
                return null;

            var type = value.GetType();

            // ScriptName is preferred and Id is the fallback. Without either, the value is
            // rejected with null.
            PropertyInfo nameProp =
                type.GetProperty("ScriptName") ??
                type.GetProperty("Id");

            PropertyInfo descProp = type.GetProperty("Description");
            PropertyInfo entryProp = type.GetProperty("EntryPoint");
            PropertyInfo filesProp = type.GetProperty("AdditionalFiles");
            PropertyInfo scopeProp = type.GetProperty("Scope");
            PropertyInfo authorProp = type.GetProperty("Author");

            if (nameProp == null)
                return null;

            // Each copied property is read as a string, so a non-string value becomes null, and a
            // null name becomes an empty string.
            return new NeonScriptMetadata()
            {
                ScriptName = nameProp.GetValue(value) as string ?? "",
                Description = descProp?.GetValue(value) as string,
                EntryPoint = entryProp?.GetValue(value) as string,
                Scope = scopeProp?.GetValue(value) as string,
                Author = authorProp?.GetValue(value) as string
            };
        }

        private static NeonScriptMetadata TryGetMetadata(Assembly asm)
        {
            // Assembly.GetType takes a full type name, so unlike TryGetScriptMetadata this finds
            // ScriptInfo only when it is declared outside any namespace.
            var scriptType = asm.GetType("ScriptInfo", throwOnError: false, ignoreCase: false);
            if (scriptType == null)
                return null;

            // Look for static readonly/property 'Metadata'
            var prop = scriptType.GetProperty("Metadata", BindingFlags.Public | BindingFlags.Static);
            if (prop != null)
                return prop.GetValue(null) as NeonScriptMetadata;

            return null;
        }
    }
}
