/*
 * Produces a script that swaps the values of two tag fields. How it swaps depends on whether each
 * field is an integer field. Fields of the same kind swap directly through tmp. For mixed kinds,
 * the string side must parse as an int before it can move into the integer field.
 */
using System.ComponentModel;
using System.Text;
using Helium.Abstractions.Annotations;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager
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
				StringBuilder sb = new StringBuilder();
				var fromIsInt = FieldType.IsIntField();
				var toIsInt = FieldTypeTo.IsIntField();
				// Both same-kind branches emit the same three-line swap, because direct assignment
				// works when the two types match.
				if (fromIsInt && toIsInt)
				{
					sb.AppendLine($"var tmp = {FieldType.ToScriptName()};");
					sb.AppendLine($"{FieldType.ToScriptName()}={FieldTypeTo.ToScriptName()};");
					sb.AppendLine($"{FieldTypeTo.ToScriptName()}=tmp;");
				}
				else if (!fromIsInt && !toIsInt)
				{
					sb.AppendLine($"var tmp = {FieldType.ToScriptName()};");
					sb.AppendLine($"{FieldType.ToScriptName()}={FieldTypeTo.ToScriptName()};");
					sb.AppendLine($"{FieldTypeTo.ToScriptName()}=tmp;");
				}
				else if (fromIsInt && !toIsInt)
				{
					// The integer value is saved first. The string field is parsed, and only on
					// success does it overwrite the integer field. The string field then gets the
					// old integer as text. For example, int 7 and "12" become 12 and "7", while
					// int 7 and "abc" become 7 and "7".
					sb.AppendLine($"var orgFrom={FieldType.ToScriptName()};");
					sb.AppendLine($"var v = 0;");
					sb.AppendLine($"if(int.TryParse({FieldTypeTo.ToScriptName()}, out v))");
					sb.AppendLine("{");
					sb.AppendLine($"{FieldType.ToScriptName()}=v;");
					sb.AppendLine("}");
					sb.AppendLine($"{FieldTypeTo.ToScriptName()}=orgFrom.ToString();");
				}
				else if (!fromIsInt && toIsInt)
				{
					// This is the mirror case with the integer field as the target: orgTo keeps
					// its old value, and the string field receives it as text.
					sb.AppendLine($"var orgTo={FieldTypeTo.ToScriptName()};");
					sb.AppendLine($"var v = 0;");
					sb.AppendLine($"if(int.TryParse({FieldType.ToScriptName()}, out v))");
					sb.AppendLine("{");
					sb.AppendLine($"{FieldTypeTo.ToScriptName()}=v;");
					sb.AppendLine("}");
					sb.AppendLine($"{FieldType.ToScriptName()}=orgTo.ToString();");
				}
				return sb.ToString();
			}
		}

		public string DisplayName => $"Switch {FieldType.ToDisplayName()} with {FieldTypeTo.ToDisplayName()}";
		public bool CaseSensitive { get; set; }
		public CapitalizationType CapitalizationType { get; set; }
	}
}
