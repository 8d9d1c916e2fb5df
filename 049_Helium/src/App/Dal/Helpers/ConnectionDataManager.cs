/*
 * Keeps one process-wide ConnectionData object and moves it to and from a JSON file with Json.NET.
 */
namespace Helium.App.Dal.Helpers
{
    using System.IO;
    using Helium.Models;
    using Newtonsoft.Json;

    public class ConnectionDataManager
    {
        // ReSharper disable once InconsistentNaming
        private static ConnectionDataManager instance;

        public ConnectionData ConnectionData { get; set; }
        
        private ConnectionDataManager()
        {
            ConnectionData = new ConnectionData();
        }

        public static ConnectionDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConnectionDataManager();
                }
                return instance;
            }
        }

        public void SaveToFile(string filename)
        {
            var jsonString = JsonConvert.SerializeObject(ConnectionData);
            File.WriteAllText(filename, jsonString);
        }

        public void LoadFromFile(string filename)
        {
            var jsonString = File.ReadAllText(filename);
            // Replaces the ConnectionData object rather than filling the existing one, so code
            // still holding the previous reference keeps the old values. File and parse errors
            // reach the caller.
            ConnectionData = JsonConvert.DeserializeObject<ConnectionData>(jsonString);
        }
    }
}
