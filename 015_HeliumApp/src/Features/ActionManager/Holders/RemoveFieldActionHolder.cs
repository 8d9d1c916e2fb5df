/*
 * Builds the script line that clears a single field of the current track, choosing the cleared
 * value by the field's kind.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class RemoveFieldActionHolder : IActionManagerHolder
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
                // The literal lines below name track directly, so like the rest of the snippet
                // they assume a track variable in the enclosing script.
                var returnString = new StringBuilder();
                // Branches are tried in order and the first match wins. Text fields become empty,
                // release type becomes Undefined, temperature becomes 0, other number fields
                // become -1, picture fields are cleared through a host call, and rating becomes 0.
                // A field matching no branch yields an empty string, so the action then does
                // nothing.
                if (FieldType.IsStringField())
                    returnString.AppendLine($"{FieldType.ToScriptName()}=\"\";");
                else if (FieldType == ActionManagerFieldType.ReleaseType)
                    returnString.AppendLine("track.ReleaseType = ReleaseTypes.Undefined;");
                else if (FieldType == ActionManagerFieldType.Temperature)
                    returnString.AppendLine("track.Temperature = 0f;");
                else if (FieldType.IsIntField())
                    returnString.AppendLine($"{FieldType.ToScriptName()}=-1;");
                else if (FieldType.IsPicsField())
                    returnString.AppendLine("host.RemoteCalls.ClearAttachedPictures(track);");
                else if (FieldType == ActionManagerFieldType.Rating)
                    returnString.AppendLine("track.Rating = 0;");
                return returnString.ToString();
            }
        }

        public string DisplayName => "Remove field " + FieldType.ToDisplayName();
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }

        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
