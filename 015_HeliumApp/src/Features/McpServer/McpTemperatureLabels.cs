using System;
using System.Linq;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Resolves temperature labels to levels. Matching is lenient: exact English, then any resolvable
/// localized label, each compared with punctuation and spacing removed.
/// </summary>
public static class McpTemperatureLabels {

	private static readonly string[] EnglishNames = [
		"Ambient", "Chillout", "Downtempo", "Laid Back", "Groovy",
		"Uptempo", "Energetic", "Peak Time", "Intense", "Full Party"
	];

	public const string EnglishNameList = "Ambient, Chillout, Downtempo, Laid Back, Groovy, Uptempo, Energetic, Peak Time, Intense, Full Party";

	public static bool TryGetLevel(string label, Func<int, string> localizedLabel, out int level) {
		string wanted = Simplify(label);

		// Levels run from 1 to 10 and follow the order of EnglishNames.
		for (level = 1; level <= EnglishNames.Length; level++) {
			if (Simplify(EnglishNames[level - 1]) == wanted) {
				return true;
			}
		}

		// Localized labels are tried only after no English name matched, so English wins if both
		// match.
		for (level = 1; level <= EnglishNames.Length; level++) {
			if (Simplify(localizedLabel(level)) == wanted) {
				return true;
			}
		}

		// Level is reset to 0 because the loops leave it past the last index.
		level = 0;
		return false;
	}

	/// <summary>
	/// Removes everything but letters and digits, so "Laid-Back", "laid back" and "LaidBack" all
	/// match.
	/// </summary>
	private static string Simplify(string value) => new string(value.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

}
