using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    /// <summary>
    /// Runs the capitalizer over every field of each track. It ignores the field and text settings.
    /// </summary>
    public class FormatAllFieldsHolder : IActionManagerHolder
    {
        public bool Cancelled { get; set; }
        public ActionManagerActionType ActionType { get; set; }
        public string Content { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public ActionManagerFieldType FieldType { get; set; }
        public ActionManagerFieldType FieldTypeTo { get; set; }
        public ActionDeleteTagTypes DeleteTagType { get; set; }

        /// <summary>
        /// Written inside the per-track loop (FormatAllFields needs it), so it works on the loop's track.
        /// </summary>
        public string ResultingText => "host.RemoteCalls.CapitalizeAllFields(track);";


        public string DisplayName => "Format fields with capitalizer";
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }

        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
