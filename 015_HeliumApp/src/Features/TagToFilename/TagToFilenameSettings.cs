/*
 * Holds the rename-from-tags options (the saved templates and whether files are moved or copied)
 * and writes them back as indented JSON to SettingsFilename. The settings loader fills in that
 * path for types that implement IFileSettingsAware.
 */
using System.Collections.Generic;
using System.IO;
using Helium.App.Helpers;
using Helium.App.Features.TagToFilename.Interfaces;
using Helium.App.Features.TagToFilename.Models;
using Newtonsoft.Json;

namespace Helium.App.Features.TagToFilename
{
    /// <summary>
    /// Used for loading and saving app settings
    /// </summary>
    public class TagToFilenameSettings : ITagToFilenameSettings, IFileSettingsAware
    {
        public TagToFilenameSettings()
        {
            // Default for a new object only; when the settings are read from JSON, a stored value
            // replaces it after the constructor runs.
            RenameMode = RenameMode.RenameAndMove;
        }

        public IList<string> Templates { get; set; }

        public RenameMode RenameMode { get; set; }

        public void SaveSettings()
        {
            var json = JsonConvert.SerializeObject(this, Formatting.Indented);
            // Overwrites the whole file, so SettingsFilename must already hold a path when this is
            // called.
            File.WriteAllText(SettingsFilename, json);
        }

        public string SettingsFilename { get; set; }
    }
}
