/*
 * Describes community statistics and format entries attached to a result. Only DataQuality needs
 * an explicit name mapping for its snake_case key.
 */
using System.Text.Json.Serialization;

namespace DiscogsPlugin.Types
{
    public class Community
    {
        public int Have { get; set; }
        public int Want { get; set; }
        public Rating Rating { get; set; }
        public Submitter Submitter { get; set; }
        public Contributor[] Contributors { get; set; }

        [JsonPropertyName("data_quality")]
        public string DataQuality { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// Each entry keeps its quantity as a string and its descriptions as a string array.
    /// </summary>
    public class Format
    {
        public string Name { get; set; }
        public string Qty { get; set; }
        public string Text { get; set; }
        public string[] Descriptions { get; set; }
    }
}
