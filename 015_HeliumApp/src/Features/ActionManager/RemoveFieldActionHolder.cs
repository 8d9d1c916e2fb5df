/*
 * Produces the script line that clears one tag field. The field's kind decides the cleared value,
 * and DisplayName reuses the field's display name.
 */
using System.ComponentModel;
using System.Text;
using Helium.Abstractions.Annotations;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager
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
				StringBuilder sb = new StringBuilder();
				// The checks run in the order string, int, pictures. A field type that matches
				// none of them yields an empty string.
				if (FieldType.IsStringField())
				{
					sb.AppendLine($"{FieldType.ToScriptName()}=\"\";");
				}
				else if (FieldType.IsIntField())
				{
					// Integer fields are cleared by writing -1, because they cannot take an empty
					// string.
					sb.AppendLine($"{FieldType.ToScriptName()}=-1;");
				}
				else if (FieldType.IsPicsField())
				{
					// The emitted line uses a variable named track, so the script it is pasted
					// into must define one.
					sb.AppendLine("host.RemoteCalls.ClearAttachedPictures(track);");
				}
				return sb.ToString();
			}
		}

		public string DisplayName => $"Remove field {FieldType.ToDisplayName()}";
		public bool CaseSensitive { get; set; }
		public CapitalizationType CapitalizationType { get; set; }
	}
}
