/*
 * Holder whose script computes the tempo of the current track's file and stores it in track.Bpm;
 * none of the other properties affect the output.
 */
using System.Text;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class CalculateBpmActionHolder : IActionManagerHolder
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
                // Overwrites Bpm unconditionally, even when the track already has a value; the
                // interpolated string has no placeholders, so it is emitted as written, plus a
                // newline.
                builder.AppendLine($"track.Bpm = host.RemoteCalls.CalculateBpm(track.FullFilename);");
                return builder.ToString();
            }
        }

        public string DisplayName => "Calculate bpm";
        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
