using System.IO;
using Helium.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Helium.App.Helpers
{
    /// <summary>
    ///     Reads application settings from JSON files
    /// </summary>
    public class SettingsProvider
    {
        private readonly string _appDataRootPath;

        /// <param name="appDataRootPath">Parent folder of the settings</param>
        public SettingsProvider(string appDataRootPath)
        {
            _appDataRootPath = appDataRootPath;
        }

        /// <summary>
        ///     Deserializes a given filename (contents relative to the settings provider root path)
        /// </summary>
        public T LoadSettings<T>(string filename) where T : class, new()
        {
            T settings;

            var filePath = Path.Combine(_appDataRootPath, filename);
            if (!File.Exists(filePath))
            {
                settings = new T();
            }
            else
            {
                var fileContents = File.ReadAllText(filePath);
                // A file that holds only "null" deserializes to null and is returned as such.
                settings = JsonConvert.DeserializeObject<T>(fileContents);
            }

            // Records the resolved full path so the settings object can later save itself to the
            // same file.
            if (settings is IFileSettingsAware)
            {
                (settings as IFileSettingsAware).SettingsFilename = filePath;
            }

            return settings;
        }
    }
}
