/*
 * Declares translation by key, reading of translations, and a translations view model.
 */
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ILanguage
{
    string Translate(string key);

    void ReadTranslations();

    TranslationsViewModel GetTranslations();
}
