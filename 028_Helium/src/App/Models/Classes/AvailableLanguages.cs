/*
 * Keeps the list of selectable interface languages, each pairing a display name with a resource
 * filename. DefaultPopulate replaces the list with the built-in entries whose file exists in the
 * "languages" subfolder of the common app-data folder. EnsureAllLanguages appends any built-in
 * entry whose filename is missing from the current list, without checking for the file. Languages
 * has no initializer, so it must be assigned, for example by DefaultPopulate or a deserializer,
 * before EnsureAllLanguages runs.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.SharedResources;

namespace Helium.App.Models.Classes
{
    public class HeliumLanguage
    {
        public string? Filename { get; set; }
        public string? DisplayName { get; set; }
    }

    public class AvailableLanguages
    {
        /// <summary>
        /// Entries that are not among the built-in defaults are never removed by either method.
        /// </summary>
        public List<HeliumLanguage> Languages { get; set; }

        public void EnsureAllLanguages()
        {
            foreach (var lang in DefaultLanguages)
            {
                // Matching is by exact Filename only, so an entry with the same file but a
                // different display name counts as present and is kept as is.
                var currentLang = Languages.FirstOrDefault(x => x.Filename == lang.Filename);
                if (currentLang == null)
                {
                    Languages.Add(lang);
                }
            }
        }

        public void DefaultPopulate()
        {
            var newLanguages = new List<HeliumLanguage>();
            // The trailing separator is redundant for Path.Combine below, which still joins the
            // folder and filename correctly.
            var commonAppFolder = System.IO.Path.Combine(CommonFolderHelpers.GetCommonAppDataFolder(), "languages\\");

            foreach (var lang in DefaultLanguages)
            {
                // A built-in language whose resource file is absent is left out entirely, and the
                // order of the built-in table is preserved.
                if (System.IO.File.Exists(System.IO.Path.Combine(commonAppFolder, lang.Filename)))
                {
                    newLanguages.Add(lang);
                }
            }

            Languages = newLanguages;
        }

        /// <summary>
        /// Because this is an expression-bodied property, every read builds fresh objects, so
        /// entries added to Languages are never shared with later reads.
        /// </summary>
        private List<HeliumLanguage> DefaultLanguages =>
        [
            new() {DisplayName = "English", Filename = "Translation.resx"},
            new() {DisplayName = "Chinese", Filename = "Translation.ch.resx"},
            new() {DisplayName = "Czech", Filename = "Translation.cs.resx"},
            new() {DisplayName = "Deutsch", Filename = "Translation.de.resx"},
            new() {DisplayName = "Espanol", Filename = "Translation.es-es.resx"},
            new() {DisplayName = "Finnish", Filename = "Translation.fi.resx"},
            new() {DisplayName = "Français", Filename = "Translation.fr-fr.resx"},
            new() {DisplayName = "Hungarian", Filename = "Translation.hu.resx"},
            new() {DisplayName = "Italian", Filename = "Translation.it.resx"},
            new() {DisplayName = "Netherlands - Belgium", Filename = "Translation.nl-be.resx"},
            new() {DisplayName = "Netherlands - Netherlands", Filename = "Translation.nl-nl.resx"},
            new() {DisplayName = "Polish", Filename = "Translation.pl.resx"},
            new() {DisplayName = "Portuguese", Filename = "Translation.pt.resx"},
            new() {DisplayName = "Russian", Filename = "Translation.ru.resx"},
            new() {DisplayName = "Slovak", Filename = "Translation.sk.resx"},
            new() {DisplayName = "Swedish", Filename = "Translation.sv.resx"}
        ];
    }
}
