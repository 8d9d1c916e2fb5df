/*
 * Turns a "copy one field into another" action into a snippet of script text. ResultingText picks
 * one of four forms, depending on whether each side is a number field. Two fields of the same kind
 * are assigned directly, number to text adds ToString(), and text to number parses first.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class CopyFieldActionHolder : IActionManagerHolder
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

                if (fromIsNumber && toIsNumber)
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}={FieldType.ToScriptName()};");
                else if (!fromIsNumber && !toIsNumber)
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}={FieldType.ToScriptName()};");
                else if (fromIsNumber && !toIsNumber)
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}={FieldType.ToScriptName()}.ToString();");
                else if (!fromIsNumber && toIsNumber)
                {
                    // Text to number: the target changes only if the source parses as an int. For
                    // example, source "12" writes 12, while "abc" leaves the target as it was.
                    returnString.AppendLine("var v = 0;");
                    returnString.AppendLine($"if(int.TryParse({FieldType.ToScriptName()}, out v))");
                    returnString.AppendLine("{");
                    returnString.AppendLine($"{FieldTypeTo.ToScriptName()}=v;");
                    returnString.AppendLine("}");
                }

                return returnString.ToString();
            }
        }

        public string DisplayName => "Copy " + FieldType.ToDisplayName() + " to " + FieldTypeTo.ToDisplayName();
        public bool CaseSensitive { get; set; }
        public CapitalizationType CapitalizationType { get; set; }

        /// <summary>
        /// The release type, rating and temperature selections are not read by this holder.
        /// </summary>
        public ZalreLia.Abstractions.Types.ReleaseTypes SelectedReleaseType { get; set; }

        public int SelectedRating { get; set; }

        public float SelectedTemperature { get; set; }
    }
}
