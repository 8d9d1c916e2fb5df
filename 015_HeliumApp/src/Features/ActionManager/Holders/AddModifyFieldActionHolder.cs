/*
 * Holder for an add/modify action that sets one field to a fixed value; its script is a single
 * assignment, and its display name shows Content as entered.
 */
namespace Helium.App.Features.ActionManager.Holders
{
    public class AddModifyFieldActionHolder : IActionManagerHolder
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
                var resultText = new System.Text.StringBuilder();
                // Emits one statement of the form "ScriptName=value;", with the value formatted by
                // AsTtfFormattedField with both flags false; AppendLine ends it with a newline.
                resultText.AppendLine($"{FieldType.ToScriptName()}={this.AsTtfFormattedField(false, false)};");

                return resultText.ToString();
            }
        }

        public string DisplayName => "Add/modify, set " + FieldType.ToDisplayName() + " to " + Content;

        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
