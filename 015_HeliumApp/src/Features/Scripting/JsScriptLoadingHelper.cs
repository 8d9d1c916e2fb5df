/*
 * Lists JavaScript scripts for a folder browser and reads each script's self-description.
 * GetScriptsInFolder builds the entries: a parent link, the subfolders, then every .js file that
 * GetScriptInfo accepts. GetScriptInfo runs the file in a fresh Jint engine and asks it for its
 * metadata as JSON. Any failure becomes an invalid result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Helium.App.Features.Scripting;
using Helium.App.Types;
using Jint;
using NeonScripting.Models;
using System.IO;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;

namespace Helium.App.Features.Scripting
{
    public class JsScriptLoadingHelper : IScriptLoadingHelper
    {
        /// <summary>
        /// Case-insensitive, so JSON keys such as "name" or "Name" both bind to the metadata
        /// properties.
        /// </summary>
        private readonly JsonSerializerOptions _options = new()
        {
            PropertyNameCaseInsensitive = true,
        };

        /// <inheritdoc />
        public IEnumerable<ScriptContainer> GetScriptsInFolder(string folder)
        {
            List<ScriptContainer> returnList = new();

            string[] dirs = Directory.GetDirectories(folder);

            // The root scripts folder gets no ".." entry, so the list offers no way above it. The
            // comparison ignores case.
            if (!folder.Equals(TalrofenHelpers.AppJsScriptsFolder, StringComparison.InvariantCultureIgnoreCase))
                returnList.Add(new ScriptContainer() { DisplayName = "..", IsDirectory = true, FullPath = Directory.GetParent(folder).FullName });

            foreach (string dir in dirs)
            {
                returnList.Add(new ScriptContainer() { DisplayName = Path.GetFileName(dir), FullPath = Path.Combine(folder, dir), IsDirectory = true });
            }

            foreach (string file in Directory.GetFiles(folder, "*.js", SearchOption.TopDirectoryOnly))
            {
                var data = GetScriptInfo(file);
                // Files that fail to load or describe themselves are left out of the list; the
                // reason is only logged.
                if (data.ValidScript)
                    returnList.Add(new ScriptContainer()
                    {
                        DisplayName = data.Name,
                        IsDirectory = false,
                        FullPath = file,
                        NeonScriptMetadata = new NeonScriptMetadata()
                        {
                            ScriptName = data.Name,
                            Description = data.Description,
                            Author = data.Author,
                            Scope = data.Scope,
                            Filename = file
                        }
                    });
            }

            return returnList;
        }

        public JsScriptMetadata GetScriptInfo(string filename)
        {
            try
            {
                var engine = new Engine();
                // The value is defined before the script runs, so both top-level code and
                // getScriptData can refer to scriptTypeGeneral.
                engine.SetValue("scriptTypeGeneral", (int)Helium.App.Features.TagDownloader.ScriptType.ScriptTypeGeneral);

                string input = File.ReadAllText(filename);
                // Runs the whole file's top-level code. A syntax or runtime error, or a missing
                // getScriptData below, ends up in the catch.
                engine.Execute(input);

                var callResult = engine.Invoke("getScriptData");
                var json = callResult.ToString();
                var info = JsonSerializer.Deserialize<JsScriptMetadata>(json, _options);
                // A JSON null yields null here, which is reported as an invalid script rather than
                // returned as null.
                if (info != null)
                    info.ValidScript = true;
                if (info == null)
                {
                    info = new JsScriptMetadata();
                    info.ValidScript = false;
                }

                return info;
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning($"Could not read script {filename}: {ex.Message}");
                return new JsScriptMetadata()
                {
                    ValidScript = false
                };
            }
        }
    }
}
