/*
 * Init-only name/value entry for an audio issue, with a time offset and error flag.
 */
using Helium.App.Models;

namespace Helium.App.Classes
{
	public class AudioIssueItem
	{
		public string Name { get; init; }
		public string Value { get; init; }

		#region GotoTimeSpan

		public int TimeOffset { get; init; } = 0;

		#endregion

		public bool IsError { get; init; } = false;
	}
}
