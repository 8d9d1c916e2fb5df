/*
 * Describes one action-manager step that formats fields with the capitalizer. Its ResultingText is
 * one fixed script call over the whole host.Tracks collection. The Prefix, FieldType and
 * CapitalizationType values have no effect on the text it emits.
 */
using System.ComponentModel;
using Helium.Abstractions.Annotations;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager
{
	public class FormatAllFieldsHolder : IActionManagerHolder
	{
		public bool Cancelled { get; set; }
		public ActionManagerActionType ActionType { get; set; }
		public string Content { get; set; }
		public string Prefix { get; set; }
		public string Suffix { get; set; }
		public ActionManagerFieldType FieldType { get; set; }
		public ActionManagerFieldType FieldTypeTo { get; set; }
		public ActionDeleteTagTypes DeleteTagType { get; set; }

		public string ResultingText => $"host.RemoteCalls.CapitalizeAllFields(host.Tracks);";
		public string DisplayName => "Format fields with capitalizer";
		public bool CaseSensitive { get; set; }
		public CapitalizationType CapitalizationType { get; set; }
	}
}
