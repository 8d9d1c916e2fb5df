/*
 * Label summary with a track count. LabelPicturePath is excluded from JSON, and HasPicture reports
 * only whether that path is non-empty.
 */
using Newtonsoft.Json;

namespace Helium.Api.Models.V4.ViewModels
{
    public class LabelViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public string LabelPicturePath { get; set; }

        public bool HasPicture => !string.IsNullOrEmpty(LabelPicturePath);

        public int NumberOfTracks { get; set; }
    }
}
