/*
 * One language's key and display name, plus its translation strings keyed by name.
 * ReleaseTypeViewModel reads its custom release type names from Keys.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
{
    public class TranslationsViewModel
    {
        public string LanguageKey { get; set; }

        public string LanguageDisplayName { get; set; }

        public IDictionary<string, string> Keys { get; set; }
    }
}
