/*
 * Describes an action that strips every tag from the files at once. Its script line passes the
 * whole host.Tracks collection, so it needs no per-track loop around it. The field, text and
 * option properties exist because the holder interface declares them, and they are not read here.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class RemoveAllTagsActionHolder : IActionManagerHolder
    {
        public bool Cancelled { get; set; }
        public ActionManagerActionType ActionType { get; set; }
        public string Content { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public ActionManagerFieldType FieldType { get; set; }
        public ActionManagerFieldType FieldTypeTo { get; set; }
        public ActionDeleteTagTypes DeleteTagType { get; set; }

        public string ResultingText => "host.RemoteCalls.DeleteAllTags(host.Tracks);";

        public string DisplayName => "Remove all tags";
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
