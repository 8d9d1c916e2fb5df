/*
 * Builds a script that replaces text in one field of the current track. Prefix and Suffix become
 * C# string literals, and each is passed through TagToString(track, ...). The converted prefix is
 * then matched as plain text with Regex.Replace, and the converted suffix is inserted.
 * CaseSensitive only decides whether RegexOptions.IgnoreCase is added.
 */
using System;
using System.Text;
using Helium.Abstractions.Annotations;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager
{
	public class ReplaceTextInFieldHolder : IActionManagerHolder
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
				// Prefix is pasted between quotes with quotes and backslashes escaped.
				sb.Append("var prefix = host.RemoteCalls.TagToString(track,");
				sb.Append("\"");
				sb.Append(EscapeLiteral(Prefix));
				sb.Append("\");");
				// The builder is reused, so it is cleared after each line is captured; without the
				// clear, the suffix line would start with the prefix line.
				var prefixLine = sb.ToString();
				sb.Clear();
				sb.Append("var suffix = host.RemoteCalls.TagToString(track,");
				sb.Append("\"");
				sb.Append(EscapeLiteral(Suffix));
				sb.Append("\");");
				var suffixLine = sb.ToString();
				sb.Clear();
				sb.AppendLine(prefixLine);
				sb.AppendLine(suffixLine);
				if (CaseSensitive)
				{
					// Doubling $ keeps Regex.Replace from reading $1 or $& in the suffix as
					// substitution tokens, so a suffix of "$5" is inserted as the two characters
					// $5. With no options, the match is case-sensitive.
					sb.AppendLine(
						$"{FieldType.ToScriptName()}=System.Text.RegularExpressions.Regex.Replace({FieldType.ToScriptName()}, System.Text.RegularExpressions.Regex.Escape(prefix), suffix.Replace(\"$\", \"$$\"));");
				}
				else
				{
					// This branch passes prefix to Regex.Replace escaped, so it is matched as plain text.
					sb.AppendLine(
						$"{FieldType.ToScriptName()}=System.Text.RegularExpressions.Regex.Replace({FieldType.ToScriptName()}, System.Text.RegularExpressions.Regex.Escape(prefix), suffix.Replace(\"$\", \"$$\"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);");
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped; the reverse order would double the
		/// backslash added in front of each quote. For example, a"b\c becomes a\"b\\c. Null stays
		/// null, and appending null adds nothing, so the script gets "".
		/// </summary>
		private static string EscapeLiteral(string s) => s?.Replace("\\", "\\\\").Replace("\"", "\\\"");

		/// <summary>
		/// The display name shows the raw, unescaped Prefix and Suffix.
		/// </summary>
		public string DisplayName => $"Replace {Prefix} with {Suffix} in {FieldType.ToDisplayName()}";
		public bool CaseSensitive { get; set; }
		public CapitalizationType CapitalizationType { get; set; }
	}
}
