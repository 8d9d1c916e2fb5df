/*
 * Counts how often one character occurs in a string.
 */
using System;
using System.Linq;

namespace Helium.Utils
{
	public class GeneralHelper
	{
		public static int OccurancesOfChar(string data, char c)
		{
			// Matching is exact and case-sensitive; null data throws ArgumentNullException.
			return data.Count(x => x == c);
		}
	}
}
