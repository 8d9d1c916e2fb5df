/*
 * Lets another script run as one step of an action list. The generated line hands Content to the
 * host's RunScriptSync together with all tracks.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class RunScriptActionHolder : IActionManagerHolder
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
                // Content is placed inside a verbatim @"..." literal of the generated script.
                // Because host.Tracks is passed, the step covers every track rather than a loop's
                // current one.
                sb.AppendLine($"host.RemoteCalls.RunScriptSync(@\"{Content}\", host.Tracks);");
                return sb.ToString();
            }
        }


        public string DisplayName => "Run script: " + Content;
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }

        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }

        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
