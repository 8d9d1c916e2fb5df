/*
 * Keeps equalizer presets, each a name plus an int band array that is eleven long by default. The
 * presets are loaded from the presets JSON file when the manager is built, and the whole list is
 * rewritten whenever a preset is added. Band values on disk carry the opposite sign to those in
 * memory. Loading flips every value, and saving flips all presets for the write and then flips
 * them back. After a successful write the list is reloaded from the file, so Presets then holds
 * fresh objects.
 */
using Helium.App.Models.Helpers;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;

namespace Helium.App.Models.Types
{
    public class EqItem
    {
        public string Name { get; set; }
        /// <summary>
        /// Json.NET, which reads and writes the presets here, includes public fields by default, so
        /// EqData is saved along with Name.
        /// </summary>
        [System.Text.Json.Serialization.JsonInclude]
        public int[] EqData = new int[11];

    }

    public class EqManager : IEqManager
    {
        public List<EqItem> Presets
        {
            get;
            private set;
        }

        /// <summary>
        /// Negates each value on load. When the file is missing, Presets stays null until AddPreset
        /// creates the list.
        /// </summary>
        private void LoadPresets()
        {
            string filename = TalrofenHelpers.EqPresetsFile;
            if (File.Exists(filename))
            {
                string json = File.ReadAllText(filename);
                List<EqItem> presets = JsonConvert.DeserializeObject<List<EqItem>>(json);
                Presets = presets;
                foreach (EqItem item in Presets)
                {
                    for (int i = 0; i < item.EqData.Length; i++)
                    {
                       item.EqData[i] = -item.EqData[i];
                    }
                }
            }
        }

        /// <summary>
        /// Presets is filled before the constructor returns only if the presets file exists;
        /// otherwise it stays null.
        /// </summary>
        public EqManager()
        {
            LoadPresets();
        }

        public void AddPreset(EqItem item)
        {
            // A null item is ignored. Any exception from the write is swallowed by the outer
            // catch, which skips the reload and leaves item in the in-memory list.
            if (item == null)
                return;

            try
            {
                if (Presets == null)
                    Presets = new List<EqItem>();
                Presets.Add(item);
                // Negates every preset back to file sign before saving. The in-memory sign is
                // restored after the write, whether or not it succeeds.
                foreach(EqItem _item in Presets)
                {
                    for (int i = 0; i < _item.EqData.Length; i++)
                    {
                        _item.EqData[i] = -_item.EqData[i];
                    }
                }
                string json = JsonConvert.SerializeObject(Presets, Formatting.Indented);
                try
                {
                    File.WriteAllText(TalrofenHelpers.EqPresetsFile, json);
                }
                finally
                {
                    foreach (EqItem _item in Presets)
                    {
                        for (int i = 0; i < _item.EqData.Length; i++)
                        {
                            _item.EqData[i] = -_item.EqData[i];
                        }
                    }
                }
               
                // Reached only after a successful write. The list is rebuilt from the file, so
                // item and the other previously held EqItem objects are replaced by deserialized
                // copies.
                LoadPresets();
            }
            catch { }
        }
    
    }
}
