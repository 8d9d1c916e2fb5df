/*
 * Pairs a language's display name with its language code.
 */
namespace Helium.App.ViewModels
{
    public class LanguageItem
    {
        public string DisplayName { get; set; }

        public string LanguageCode { get; set; }
    }
}
