/*
 * Generates script that swaps the values of two fields of the track. ResultingText picks one of
 * four forms, depending on whether each field is a number field. Two fields of the same kind swap
 * through a temporary. A mixed pair converts text to int by parsing and int to text with ToString.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class SwitchFieldsHolder : IActionManagerHolder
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
                var fromIsNumber = FieldType.IsIntField();
                var toIsNumber = FieldTypeTo.IsIntField();

                // The same-kind cases need no conversion, so both branches emit the same
                // three-line swap through tmp.
                if (fromIsNumber && toIsNumber)
                {
                    returnString.AppendLine($"var tmp = {FieldType.ToScriptName()};");
                    returnString.AppendLine($"{FieldType.ToScriptName()}={FieldTypeTo.ToScriptName()};");
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}=tmp;");
                }
                else if (!fromIsNumber && !toIsNumber)
                {
                    returnString.AppendLine($"var tmp = {FieldType.ToScriptName()};");
                    returnString.AppendLine($"{FieldType.ToScriptName()}={FieldTypeTo.ToScriptName()};");
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}=tmp;");
                }
                else if (fromIsNumber && !toIsNumber)
                {
                    // The number field's old value is saved before it may be overwritten, so the
                    // text field can still receive it afterwards.
                    returnString.AppendLine($"var orgFrom={FieldType.ToScriptName()};");
                    returnString.AppendLine("var v = 0;");
                    // Example: number 7 and text "12" become number 12 and text "7". With text
                    // "abc" the parse fails: the number stays 7 and the text still becomes "7", so
                    // the old text is lost.
                    returnString.AppendLine($"if(int.TryParse({FieldTypeTo.ToScriptName()}, out v))");
                    returnString.AppendLine("{");
                    returnString.AppendLine($"{FieldType.ToScriptName()}=v;");
                    returnString.AppendLine("}");
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}=orgFrom.ToString();");
                }
                else if (!fromIsNumber && toIsNumber)
                {
                    // This mirrors the case above with the roles reversed. The text field is the
                    // source, so the number field's old value is saved and written back as text.
                    returnString.AppendLine($"var orgTo={FieldTypeTo.ToScriptName()};");
                    returnString.AppendLine("var v = 0;");
                    returnString.AppendLine($"if(int.TryParse({FieldType.ToScriptName()}, out v))");
                    returnString.AppendLine("{");
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}=v;");
                    returnString.AppendLine("}");
                    returnString.AppendLine($"{FieldType.ToScriptName()}=orgTo.ToString();");
                }

                return returnString.ToString();
            }
        }

        public string DisplayName => "Switch " + FieldType.ToDisplayName() + " with " + FieldTypeTo.ToDisplayName();
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }

        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
