/*
 * Builds a translated list of release types for display. PopulateFromReleaseTypeList first fetches
 * the current translations from the ILanguage service. It then turns each ReleaseType except
 * Unknown into a ReleaseTypeModel with its numeric id and a display name from GetReleaseTypeName.
 * Built-in types are translated by key through ILanguage.Translate, while the five custom types
 * read their names straight from the fetched translation keys.
 */
using System.Collections.Generic;
using Helium.Api.Models.V4.Interfaces.Services;
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.ViewModels
{
    public class ReleaseTypeViewModel
    {
        private readonly ILanguage _language;

        /// <summary>
        /// Set only by PopulateFromReleaseTypeList. GetReleaseTypeName relies on it for the custom
        /// types, so PopulateFromReleaseTypeList must run first.
        /// </summary>
        private TranslationsViewModel _translations;

        public List<ReleaseTypeModel> ReleaseTypes { get; set; }

        public ReleaseTypeViewModel(ILanguage language)
        {
            _language = language;
        }

        public void PopulateFromReleaseTypeList(IEnumerable<ReleaseType> releaseTypes)
        {
            _translations = _language.GetTranslations();

            // A new list replaces any earlier result, so repeated calls do not pile up entries. A
            // null releaseTypes throws in the foreach.
            ReleaseTypes = new List<ReleaseTypeModel>();
            foreach (ReleaseType releaseType in releaseTypes)
            {
                if (releaseType == ReleaseType.Unknown)
                {
                    continue;
                }

                ReleaseTypes.Add(new ReleaseTypeModel
                {
                    Id = (int)releaseType,
                    Name = GetReleaseTypeName(releaseType)
                });
            }
        }

        private string GetReleaseTypeName(ReleaseType releaseType)
        {
            switch (releaseType)
            {
                case ReleaseType.SingleMaxi:
                    return _language.Translate("releaseTypeSingleMaxi");

                case ReleaseType.Album:
                    return _language.Translate("releaseTypeAlbum");

                case ReleaseType.Anthology:
                    return _language.Translate("releaseTypeAnthology");

                case ReleaseType.Bootleg:
                    return _language.Translate("releaseTypeBootleg");

                case ReleaseType.Sampler:
                    return _language.Translate("releaseTypeSampler");

                case ReleaseType.Soundtrack:
                    return _language.Translate("releaseTypeSoundtrack");

                case ReleaseType.LivePerformance:
                    return _language.Translate("releaseTypeLivePerformance");

                case ReleaseType.Compilation:
                    return _language.Translate("releaseTypeCompilation");

                case ReleaseType.AudioBook:
                    return _language.Translate("releaseTypeAudioBook");

                case ReleaseType.SoundEffects:
                    return _language.Translate("releaseTypeSoundEffects");

                case ReleaseType.Video:
                    return _language.Translate("releaseTypeVideo");

                case ReleaseType.DVD:
                    return _language.Translate("releaseTypeDVD");

                case ReleaseType.Digital:
                    return _language.Translate("releaseTypeDigital");

                case ReleaseType.EP:
                    return _language.Translate("releaseTypeEP");

                case ReleaseType.Custom1:
                    // Custom names come straight from the dictionary indexer. A missing
                    // "_RELTYPE_n" key throws KeyNotFoundException when Keys is a Dictionary, and
                    // a null Keys throws NullReferenceException.
                    return _translations.Keys["_RELTYPE_1"];

                case ReleaseType.Custom2:
                    return _translations.Keys["_RELTYPE_2"];

                case ReleaseType.Custom3:
                    return _translations.Keys["_RELTYPE_3"];

                case ReleaseType.Custom4:
                    return _translations.Keys["_RELTYPE_4"];

                case ReleaseType.Custom5:
                    return _translations.Keys["_RELTYPE_5"];

                // Unknown and any value not listed map to the releaseTypeUnknown translation.
                // PopulateFromReleaseTypeList never asks for Unknown, since it skips it.
                case ReleaseType.Unknown:
                default:
                    return _language.Translate("releaseTypeUnknown");
            }
        }
    }

    /// <summary>
    /// Id and display name pair produced for each listed release type.
    /// </summary>
    public class ReleaseTypeModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
