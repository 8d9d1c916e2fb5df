/*
 * Holds a language's key, display name and a map from translation keys to text.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class TranslationsViewModel
    {
        public string LanguageKey { get; set; }
        public string LanguageDisplayName { get; set; }
        public IDictionary<string, string> Keys { get; set; }
    }
}
