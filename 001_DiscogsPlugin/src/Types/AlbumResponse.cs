/*
 * Describes one page of release search results: pagination plus an array of Result entries.
 * JsonPropertyName attributes bind the snake_case keys, while the other properties bind by name,
 * so how they match depends on the serializer options used.
 */
using System.Text.Json.Serialization;

namespace DiscogsPlugin.Types
{
    public class AlbumResponse
    {
        public Pagination Pagination { get; set; }
        public Result[] Results { get; set; }
    }

    public class Result
    {
        public string Country { get; set; }
        public string Year { get; set; }
        public string[] Format { get; set; }
        public string[] Label { get; set; }
        public string Type { get; set; }
        public string[] Genre { get; set; }
        public string[] Style { get; set; }
        public int Id { get; set; }
        public string[] Barcode { get; set; }
        [JsonPropertyName("user_data")]
        public User_Data Userdata { get; set; }

        /// <summary>
        /// This property is nullable, so a JSON null or a missing master id deserializes as null
        /// instead of failing.
        /// </summary>
        [JsonPropertyName("master_id")]
        public int? MasterId { get; set; }

        [JsonPropertyName("master_url")]
        public string MasterUrl { get; set; }
        public string Uri { get; set; }
        public string Catno { get; set; }
        public string Title { get; set; }
        public string Thumb { get; set; }

        [JsonPropertyName("cover_image")]
        public string CoverImage { get; set; }

        [JsonPropertyName("resource_url")]
        public string ResourceUrl { get; set; }
        public Community Community { get; set; }

        /// <summary>
        /// FormatQuantity is a plain int, while Format.Qty further down the chain is kept as text.
        /// </summary>
        [JsonPropertyName("format_quantity")]
        public int FormatQuantity { get; set; }
        public Format[] Formats { get; set; }
    }

    /// <summary>
    /// Holds two flags read from the user_data object of each result.
    /// </summary>
    public class User_Data
    {
        [JsonPropertyName("in_wantlist")]
        public bool InWantlist { get; set; }

        [JsonPropertyName("in_collection")]
        public bool InCollection { get; set; }
    }
}
