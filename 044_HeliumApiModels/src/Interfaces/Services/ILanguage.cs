/*
 * Declares key-based translation, loading of translations and their export as a view model.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface ILanguage
{
    string Translate(string key);
    void ReadTranslations();
    TranslationsViewModel GetTranslations();
}
