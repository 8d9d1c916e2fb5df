/*
 * Holder whose script calls CalculateTrackGain for the current track's file; any value the call
 * returns is not assigned in the generated line.
 */
using System.Text;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    internal class CalculateTrackGainHolder : IActionManagerHolder
    {
        public bool Cancelled { get; set; }
        public ActionManagerActionType ActionType { get; set; }
        public string Content { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public ActionManagerFieldType FieldType { get; set; }
        public ActionManagerFieldType FieldTypeTo { get; set; }
        public ActionDeleteTagTypes DeleteTagType { get; set; }

        public string ResultingText
        {
            get
            {
                var builder = new StringBuilder();
                // Append rather than AppendLine, so the result is this single statement with no
                // trailing newline, unlike the BPM and key holders.
                builder.Append("host.RemoteCalls.CalculateTrackGain(track.FullFilename);");
                return builder.ToString();
            }
        }

        public string DisplayName => "Calculate track gain";
        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
