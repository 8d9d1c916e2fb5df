/*
 * Keeps one StringToTagSettings object in memory, read from and written to the JSON file whose
 * path the files provider gives. The constructor loads at once. A missing, unreadable or
 * unparsable file ends in DefaultInit on the current object instead of an exception, while a
 * failed write is rethrown as InvalidOperationException. LoadSettings swaps in a new object, so
 * callers that kept an earlier Settings reference do not see the reload.
 */
using Helium.Abstractions.Interfaces;
using System.Text.Json;

namespace Helium.FilenameToTag
{
    public class FilenameToTagSettingsService : IFilenameToTagSettingsService
    {
        // Fields
        private readonly IApplicationFilesProvider _filesProvider;
        private StringToTagSettings _settings = new();

        // Constructor
        public FilenameToTagSettingsService(IApplicationFilesProvider filesProvider)
        {
            _filesProvider = filesProvider ?? throw new ArgumentNullException(nameof(filesProvider));
            LoadSettings();
        }

        // Methods
        public void LoadSettings()
        {
            if (!File.Exists(_filesProvider.FilenameToTagSettingsFile))
            {
                _settings?.DefaultInit();
            }

            try
            {
                string jsonString = File.ReadAllText(_filesProvider.FilenameToTagSettingsFile);
                // A file holding a JSON null leaves _settings null, and the Settings property then
                // throws.
                _settings = JsonSerializer.Deserialize<StringToTagSettings>(jsonString);
            }
            catch (Exception)
            {
                _settings?.DefaultInit();
            }
        }

        public void SaveSettings()
        {
            var jsonString = JsonSerializer.Serialize(_settings);
            try
            {
                File.WriteAllText(_filesProvider.FilenameToTagSettingsFile, jsonString);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed to save settings.", ex);
            }
        }

        // Properties
        public StringToTagSettings Settings =>
            _settings ?? throw new InvalidOperationException("Settings have not been loaded or initialized.");
    }
}
