/*
 * A settable property bag implementing IActionManagerHolder, carrying every option any action may
 * use without generating any script itself.
 */
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class ActionHolderBase : IActionManagerHolder
    {
        public bool Cancelled { get; set; }
        public ActionManagerActionType ActionType { get; set; }
        public string Content { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public ActionManagerFieldType FieldType { get; set; }
        public ActionManagerFieldType FieldTypeTo { get; set; }
        public ActionDeleteTagTypes DeleteTagType { get; set; }
        /// <summary>
        /// Get-only auto-properties with no initializer or constructor here, so ResultingText and
        /// DisplayName stay null on every instance.
        /// </summary>
        public string ResultingText { get; }
        public string DisplayName { get; }

        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
