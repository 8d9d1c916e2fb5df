/*
 * Holder that turns a capitalization choice into one script call: ResultingText maps
 * CapitalizationType to a numeric mode and emits an assignment that passes the field through
 * host.RemoteCalls.Capitalize with that mode. Types without a mapping produce an empty script.
 */
using System.Text;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class CapitalizeFieldActionHolder : IActionManagerHolder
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
                var resultText = new StringBuilder();
                // -1 is the no-mapping marker; the default branch sets it again, and the check
                // below skips output for it.
                var mode = -1;

                // Mapping used in the script call: Word 1, UserDefined 2, Lowercase 3, Uppercase
                // 4, Sentence 5.
                switch (CapitalizationType)
                {
                    case CapitalizationType.Uppercase:
                        mode = 4;
                        break;
                    case CapitalizationType.Word:
                        mode = 1;
                        break;
                    case CapitalizationType.Lowercase:
                        mode = 3;
                        break;
                    case CapitalizationType.UserDefined:
                        mode = 2;
                        break;
                    case CapitalizationType.Sentence:
                        mode = 5;
                        break;
                    default:
                        mode = -1;
                        break;
                }

                // Any other CapitalizationType leaves mode at -1, so the property returns an empty
                // string rather than a call.
                if (mode >= 1)
                {
                    // Example: Lowercase on field Title gives
                    // "Title=host.RemoteCalls.Capitalize(Title, 3);".
                    resultText.AppendLine($"{FieldType.ToScriptName()}=host.RemoteCalls.Capitalize({FieldType.ToScriptName()}, {mode});");
                }

                return resultText.ToString();
            }
        }

        /// <summary>
        /// Uses display names for both field and mode, so the label is still built when the mode
        /// has no mapping and the script is empty.
        /// </summary>
        public string DisplayName => "Capitalize " + FieldType.ToDisplayName() + " using " + CapitalizationType.ToDisplayName();
        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
