/*
 * Lists the available cultures and maps a key to its translated text.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Helium.App.TranslationManager
{
	public interface ITranslationProvider
	{
		IEnumerable<CultureInfo> Languages { get; }
		string Translate(string key);
	}
}
