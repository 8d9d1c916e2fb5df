/*
 * Holder for an append action: its script resolves the prefix and suffix templates against the
 * current track through TagToString, then rewrites the chosen field as prefix, old value and
 * suffix joined. Prefix and Suffix are escaped for the quoted literals in the script but shown
 * unescaped in DisplayName.
 */
using System.Text;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class AppendtoFieldActionHolder : IActionManagerHolder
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
                builder.Append("var prefix = host.RemoteCalls.TagToString(track,");
                builder.Append("\"");
                // Prefix goes inside the quoted literal escaped; a null Prefix appends nothing
                // and leaves an empty literal.
                builder.Append(Prefix.EscapeLiteral());
                builder.Append("\");");
                // One builder is reused for three pieces, so each fragment is captured as a string
                // before Clear empties it.
                var prefix = builder.ToString();

                builder.Clear();
                builder.Append("var suffix = host.RemoteCalls.TagToString(track,");
                builder.Append("\"");
                builder.Append(Suffix.EscapeLiteral());
                builder.Append("\");");
                var suffix = builder.ToString();

                builder.Clear();
                builder.AppendLine(prefix);
                builder.AppendLine(suffix);
                // Example: for a field whose script name is Title, this line reads "Title = prefix
                // + Title + suffix;", after the prefix and suffix declarations, each on its own
                // line.
                builder.AppendLine($"{FieldType.ToScriptName()} = prefix + {FieldType.ToScriptName()} + suffix;");

                return builder.ToString();
            }
        }

        public string DisplayName => $"Append prefix: {Prefix} and suffix: {Suffix} to {FieldType.ToDisplayName()}";
        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
