/*
 * Builds a display list of release types, pairing each enum value's number with a name from the
 * injected language service. PopulateFromReleaseTypeList must run before any lookup: it fetches
 * the translation set that the name lookup reads for the five custom types, then fills
 * ReleaseTypes in input order. Built-in types go through Translate with a fixed key each.
 */
using System.Collections.Generic;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;

namespace Helium.Api.Models.ViewModels
{
    public class ReleaseTypeViewModel
    {
        private readonly ILanguage _language;
        /// <summary>
        /// Filled at the start of PopulateFromReleaseTypeList, before any name is looked up, and
        /// read only for the custom types.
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
            
            // A fresh list replaces any earlier one, so repeated calls do not accumulate entries;
            // an empty input gives an empty list and a null input throws at the loop.
            ReleaseTypes = new List<ReleaseTypeModel>();
            foreach (var f in releaseTypes)
            {
                // Unknown is left out of the list.
                if (f != ReleaseType.Unknown)
                {
                    // Id is the enum's numeric value, so ids match ReleaseType numbers rather than
                    // list positions.
                    ReleaseTypes.Add(new ReleaseTypeModel()
                    {
                        Id = (int)f,
                        Name = GetReleaseTypeName(f)
                    });
                }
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
                    // Custom types read the translation dictionary directly by key instead of
                    // calling Translate; an IDictionary indexer throws KeyNotFoundException when
                    // that key is absent.
                    return _translations.Keys["_RELTYPE_1"];
                case ReleaseType.Custom2:
                    return _translations.Keys["_RELTYPE_2"];
                case ReleaseType.Custom3:
                    return _translations.Keys["_RELTYPE_3"];
                case ReleaseType.Custom4:
                    return _translations.Keys["_RELTYPE_4"];
                case ReleaseType.Custom5:
                    return _translations.Keys["_RELTYPE_5"];
                // Values without a case of their own fall back to the unknown translation.
                default:
                    return _language.Translate("releaseTypeUnknown");
            }
        }
    }

    /// <summary>
    /// Plain id and name pair produced by the list builder.
    /// </summary>
    public class ReleaseTypeModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
