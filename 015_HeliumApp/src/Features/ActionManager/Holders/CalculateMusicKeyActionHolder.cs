/*
 * Holder whose script computes the musical key of the current track's file and writes it to
 * track.InitialKey; other properties are ignored in the output.
 */
using System.Text;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class CalculateMusicKeyActionHolder : IActionManagerHolder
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
                // Replaces InitialKey whatever it held before; the $ string has no placeholders,
                // so the statement is emitted verbatim with a trailing newline.
                builder.AppendLine($"track.InitialKey = host.RemoteCalls.CalculateMusicKey(track.FullFilename);");
                return builder.ToString();
            }
        }

        public string DisplayName => "Calculate music key";
        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
