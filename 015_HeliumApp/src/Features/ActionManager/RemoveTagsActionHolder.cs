/*
 * Produces the script line that deletes one kind of tag from all of host.Tracks. DeleteTagType
 * picks which ScriptTagDeleteTypes member goes into a one-element array, and DisplayName shows the
 * same choice.
 */
using System.ComponentModel;
using System.Text;
using Helium.Abstractions.Annotations;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager
{
	public class RemoveTagsActionHolder : IActionManagerHolder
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
				// Each case appends exactly one line. There is no default branch, so a
				// DeleteTagType outside the listed cases leaves the builder empty and the property
				// returns "".
				switch (DeleteTagType)
				{
					case ActionDeleteTagTypes.ID3v2:
						// The doubled braces in the interpolated string emit single { and } for
						// the array initializer.
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.Id3v2}});");
						break;
					case ActionDeleteTagTypes.ID3v1:
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.Id3v1}});");
						break;
					case ActionDeleteTagTypes.Apev2:
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.Apev2}});");
						break;
					case ActionDeleteTagTypes.Lyrics3v2:
						// The names do not match one to one here: Lyrics3v2 maps to the script
						// member Lyrics3.
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.Lyrics3}});");
						break;
					case ActionDeleteTagTypes.VorbisComments:
						// VorbisComments maps to the shorter script member Vorbis.
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.Vorbis}});");
						break;
					case ActionDeleteTagTypes.Wav:
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.WAV}});");
						break;
					case ActionDeleteTagTypes.Wma:
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.WMA}});");
						break;
					case ActionDeleteTagTypes.M4A:
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.M4A}});");
						break;
					case ActionDeleteTagTypes.AIFF:
						sb.AppendLine($"host.RemoteCalls.DeleteSpecificTags(host.Tracks, new ScriptTagDeleteTypes[] {{ScriptTagDeleteTypes.AIFF}});");
						break;
				}
				return sb.ToString();
			}
		}

		public string DisplayName => $"Remove tag {DeleteTagType.ToDisplayName()}";
		public bool CaseSensitive { get; set; }
		public CapitalizationType CapitalizationType { get; set; }
	}
}
