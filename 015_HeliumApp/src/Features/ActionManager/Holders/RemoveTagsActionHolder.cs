/*
 * Produces the script line that deletes one kind of tag block from every track. DeleteTagType
 * selects the kind. ResultingText maps it to the script's own ScriptTagDeleteTypes value and emits
 * one DeleteSpecificTags call over host.Tracks, and DisplayName shows the same choice to the user.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class RemoveTagsActionHolder : IActionManagerHolder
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
                var returnString = new StringBuilder();
                // Each case wraps exactly one tag kind in a one-element array. Most names carry
                // over, but some differ: Lyrics3v2 becomes Lyrics3 and VorbisComments becomes
                // Vorbis. The casing also changes for ID3v2 and ID3v1 (Id3v2, Id3v1) and for Wav
                // and Wma (WAV, WMA). A value with no case falls through the switch.
                switch (DeleteTagType)
                {
                    case ActionDeleteTagTypes.ID3v2:
                        // The call takes host.Tracks rather than a single track, so the line acts
                        // on all tracks and does not belong inside a per-track loop.
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.Id3v2});");
                        break;
                    case ActionDeleteTagTypes.ID3v1:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.Id3v1});");
                        break;
                    case ActionDeleteTagTypes.Apev2:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.Apev2});");
                        break;
                    case ActionDeleteTagTypes.Lyrics3v2:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.Lyrics3});");
                        break;
                    case ActionDeleteTagTypes.VorbisComments:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.Vorbis});");
                        break;
                    case ActionDeleteTagTypes.Wav:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.WAV});");
                        break;
                    case ActionDeleteTagTypes.Wma:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.WMA});");
                        break;
                    case ActionDeleteTagTypes.M4A:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.M4A});");
                        break;
                    case ActionDeleteTagTypes.AIFF:
                        returnString.AppendLine("host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {ScriptTagDeleteTypes.AIFF});");
                        break;
                }
                // The result is empty only when DeleteTagType matched none of the cases above, and
                // then nothing is deleted.
                return returnString.ToString();
            }
        }

        /// <summary>
        /// Uses the enum's display name, so the label follows the selection even for values the
        /// switch ignores.
        /// </summary>
        public string DisplayName => "Remove tag " + DeleteTagType.ToDisplayName();
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
