/*
 * Scans backward from just before startIdx for the nearest break character like space, slash or
 * bracket; returns -1 when none.
 */
using System.Collections.Generic;

namespace Helium.App.UserControls
{
	public static class AutoSuggestHelpers
	{
		public static int PreviousIndexOf(string s, int startIdx)
		{
			List<char> breakChars = new List<char>()
				{' ', '\\', '-', '.', '}', ')', ']', '(', '[', '/', '"'};
			for (var i = startIdx - 1; i > 0; i--)
			{
				if (breakChars.Contains(s[i])) return i;
			}

			return -1;
		}
	}
}
