/*
 * Generates a two-step rename. First it computes a new file name for each track from the Content
 * template, then it renames all files in one call.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    internal class RenameFilesActionHolder : IActionManagerHolder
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
                var input = new StringBuilder();
                // newNames is filled in the same order as host.Tracks, so when both lists reach
                // RenameFiles, the name at each position belongs to the track at that position.
                input.AppendLine("var newNames = new List<string>();");
                input.AppendLine("foreach(var track in host.Tracks) {");
                // Content is escaped and placed inside a string literal of the generated script.
                input.AppendLine($"newNames.Add(host.RemoteCalls.TagToFilename(track, \"{Content.EscapeLiteral()}\"));");
                input.AppendLine("}");
                // All names are computed before any file is renamed.
                input.AppendLine("host.RemoteCalls.RenameFiles(host.Tracks, newNames);");
                return input.ToString();
            }
        }

        /// <summary>
        /// The label shows the raw template, without the escaping applied in the script.
        /// </summary>
        public string DisplayName => "Rename files, template: " + Content;
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
