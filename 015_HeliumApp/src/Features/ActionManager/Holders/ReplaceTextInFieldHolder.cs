/*
 * Emits a find-and-replace on one field of the current track. Prefix is the text to find and
 * Suffix is its replacement. Each is first passed through TagToString with the track, and
 * CaseSensitive picks between the host's case-insensitive replace and plain string Replace.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class ReplaceTextInFieldHolder : IActionManagerHolder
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
                var sb = new StringBuilder();
                sb.Append("var prefix = host.RemoteCalls.TagToString(track,");
                sb.Append("\"");
                // The user's text sits inside a quoted literal of the generated script, so it goes
                // through EscapeLiteral first.
                sb.Append(Prefix.EscapeLiteral());
                sb.Append("\");");
                // sb is reused: the first line is saved here, and the builder is cleared before
                // the second line is built.
                var prefixLine = sb.ToString();

                sb.Clear();
                sb.Append("var suffix = host.RemoteCalls.TagToString(track,");
                sb.Append("\"");
                sb.Append(Suffix.EscapeLiteral());
                sb.Append("\");");
                var suffixLine = sb.ToString();

                sb.Clear();
                sb.AppendLine(prefixLine);
                sb.AppendLine(suffixLine);
                // With CaseSensitive false, the host's StringReplaceCaseInsensitive does the work.
                // With it true, string.Replace is used, which matches exact case only; for
                // example, "rock" does not match "Rock".
                if (!CaseSensitive)
                    sb.AppendLine($"{FieldType.ToScriptName()}=host.RemoteCalls.StringReplaceCaseInsensitive({FieldType.ToScriptName()}, prefix, suffix);");
                else
                    sb.AppendLine($"{FieldType.ToScriptName()}={FieldType.ToScriptName()}.Replace(prefix, suffix);");
                return sb.ToString();
            }
        }

        public string DisplayName => $"Replace {Prefix} with {Suffix} in {FieldType.ToDisplayName()}";
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
