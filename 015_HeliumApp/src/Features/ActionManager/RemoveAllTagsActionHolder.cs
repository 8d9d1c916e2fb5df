/*
 * Describes one action-manager step that strips every tag. Its script text is a constant
 * DeleteAllTags call over host.Tracks, so no property set on the holder changes the generated
 * line.
 */
using System.ComponentModel;
using Helium.Abstractions.Annotations;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager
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

		/// <summary>
		/// Unlike the per-field holders, the line has no trailing newline and runs once over the
		/// whole collection.
		/// </summary>
		public string ResultingText =>
			$"host.RemoteCalls.DeleteAllTags(host.Tracks);";

		public string DisplayName => $"Remove all tags";
		public bool CaseSensitive { get; set; }
		public CapitalizationType CapitalizationType { get; set; }
	}
}
