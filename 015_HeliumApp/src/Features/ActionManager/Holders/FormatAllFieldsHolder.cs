using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    /// <summary>
    /// Runs the capitalizer over every field of all tracks in a single host call. It ignores the
    /// field and text settings.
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
        /// Works on host.Tracks as a whole, so the snippet is not written per track.
        /// </summary>
        public string ResultingText => "host.RemoteCalls.CapitalizeAllFields(host.Tracks);";


        public string DisplayName => "Format fields with capitalizer";
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }

        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
