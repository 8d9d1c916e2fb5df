/*
 * Turns a filename into tag values by matching it against placeholder templates such as
 * "{{artist}} - {{title}}". The name is stripped according to ParseMode and has its PreserveList
 * terms guarded. Each template then becomes a regular expression and is tested, and the first
 * match wins. For the standard templates, a second search skips the winner's file part, and both
 * results are scored to pick one. GetResultSet runs the chosen template, copies named groups into
 * a ResultSet and washes it. The settings object is shared with the settings service and changed
 * here, and PartialMatch carries state between the two searches.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using System.Text.RegularExpressions;

namespace Helium.FilenameToTag
{
    public class StringToTag
    {
        // Fields
        private readonly StringToTagSettings _stringToTagSettings;
        private const string DELETE_FIELD = "DELETE";
        private const string REMIX_FIELD = "Remix";
        private const string TRACK_FIELD = "CurrentTrack";
        /// <summary>
        /// Field names are compared ordinally ignoring case, so "remix" equals "Remix".
        /// </summary>
        private static readonly StringComparer _stringComparer = StringComparer.OrdinalIgnoreCase;

        public StringToTagSettings Settings => _stringToTagSettings;
        private IWordReplacerCapitalizer Capitalizer { get; }
        /// <summary>
        /// The file-name part of the last template InternalGetTemplate matched, without any
        /// directory template prefix. It is read by GetTemplateUsingSystemTemplates for the
        /// exclusion search.
        /// </summary>
        private string PartialMatch { get; set; } = string.Empty;


        // Constructor 
        public StringToTag(IFilenameToTagSettingsService settingsService
                          , IWordReplacerCapitalizer capitalizer
                          , ParseMode parseMode)
        {
            // Reloads before reading Settings. Because that object is the service's own, the
            // ParseMode set next also ends up in whatever the service saves later.
            settingsService.LoadSettings();
            _stringToTagSettings = settingsService.Settings;
            _stringToTagSettings.ParseMode = parseMode;
            Capitalizer = capitalizer;
        }

        /// <summary>
        /// Both values are read on every later call: GreedyMode when templates become regular
        /// expressions, and ParseMode when filenames are stripped.
        /// </summary>
        public void UpdateSettings(ParseMode parseMode, bool greedy)
        {
            _stringToTagSettings.ParseMode = parseMode;
            _stringToTagSettings.GreedyMode = greedy;
        }

        public string GetNormalizedFilename(string filename, bool stripFilename)
        {
            string tempString = stripFilename ? GetStrippedFilename(filename) : filename;

            // Null or empty input becomes an empty string. Each PreserveList term is then swapped
            // case-insensitively for its guarded form.
            string result = String.IsNullOrEmpty(tempString) ? string.Empty : tempString;
            foreach (var pl in _stringToTagSettings.PreserveList)
            {
                result = result.Replace(pl, StringToTagSettings.GuardTerm(pl), StringComparison.CurrentCultureIgnoreCase);
            }
            return result;
        }
        public bool CheckTemplateMatch(string template, string filename, bool stripFilename = true)
        {
            string pattern = StringToTagHelpers.TemplateToRegExp(template, _stringToTagSettings.GreedyMode);
            string normalizedFilename = GetNormalizedFilename(filename, stripFilename);


            return StringToTagHelpers.TestRegex(pattern, normalizedFilename);
        }

        public string GetTemplate(string filename, bool stripFilename = true)
        {
            return InternalGetTemplate(filename, stripFilename, _stringToTagSettings.UserDefinedTemplates);
        }

        /// <summary>
        /// List.Remove drops only the first equal entry, so a template listed twice in
        /// StandardTemplates can still be found again.
        /// </summary>
        public string GetTemplateUsingSystemTemplatesExclusion(string filename, string exclude, bool stripFilename = true)
        {
            var exclusionList = FilenameToTagTemplates.StandardTemplates.ToList();
            exclusionList.Remove(exclude);

            return InternalGetTemplate(filename, stripFilename, exclusionList);
        }

        private string InternalGetTemplate(string filename, bool stripFilename, List<string> templateSource)
        {
            // In FullPath mode, each directory template is tried with every file template before
            // the plain templates. This combined check always strips, whatever stripFilename says.
            if (_stringToTagSettings.ParseMode == ParseMode.FullPath)
            {
                foreach (var dirTemplate in FilenameToTagTemplates.DirTemplates)
                {
                    foreach (var template in templateSource)
                    {
                        if (CheckTemplateMatch(dirTemplate + template, filename))
                        {
                            PartialMatch = template; // Update PartialMatch whenever we have match
                            return dirTemplate + template;
                        }
                    }
                }
            }

            foreach (var template in templateSource)
            {
                if (CheckTemplateMatch(template, filename, stripFilename))
                {
                    PartialMatch = template; // Update PartialMatch whenever we have match
                    return template;
                }
            }

            // An empty string means no template matched, and PartialMatch is then left as it was.
            return string.Empty;
        }

        public ResultSet GetResultSet(string template, string filename, bool stripFilename = true, bool applyPostProcessors = true)
        {
            ResultSet resultSet = new ResultSet();

            if (CheckTemplateMatch(template, filename, stripFilename))
            {

                if (stripFilename)
                {
                    filename = GetStrippedFilename(filename);
                }

                // The case-sensitive EOL sentinel is appended to both the pattern and the input,
                // tying the pattern's end to the end of the name.
                Regex regex = new Regex(StringToTagHelpers.TemplateToRegExp(template, _stringToTagSettings.GreedyMode) + "(?-i:EOL)", RegexOptions.IgnoreCase);

                if (regex.IsMatch(filename + "EOL"))
                {
                    MatchCollection mc = regex.Matches(filename + "EOL");
                    if (mc.Count > 0)
                    {
                        resultSet.Match = true;
                        foreach (var field in StringToTagHelpers.TemplateFields)
                        {
                            System.Reflection.PropertyInfo? property = typeof(ResultSet).GetProperty(field.Name);
                            // Group text has %space turned back into spaces and underscores into
                            // spaces, then is trimmed, so "Daft_Punk " becomes "Daft Punk". Fields
                            // absent from the template get an empty string, not null.
                            property?.SetValue(resultSet, mc[0].Groups[field.Name].ToString().Replace("%space", " ").Replace('_', ' ').Trim());

                        }
                    }

                }

                // Washing runs only after a template match. A failed match returns a new ResultSet
                // with Match false.
                StringToTagHelpers.WashResultSet(resultSet, _stringToTagSettings, Capitalizer, applyPostProcessors);
            }
            return resultSet;
        }

        /// <summary>
        /// Normal mode keeps only the file name, and falls back to the whole string if
        /// Path.GetFileName throws. FullPath and Custom keep the path. Any other mode yields an
        /// empty string.
        /// </summary>
        public string GetStrippedFilename(string filename)
        {
            switch (_stringToTagSettings.ParseMode)
            {
                case ParseMode.Normal:
                    try
                    {
                        return StringToTagFilenameResolver.StripFilename(Path.GetFileName(filename), _stringToTagSettings);
                    }
                    catch
                    {
                        return StringToTagFilenameResolver.StripFilename(filename, _stringToTagSettings);
                    }
                case ParseMode.FullPath:
                case ParseMode.Custom:
                    return StringToTagFilenameResolver.StripFilename(filename, _stringToTagSettings);
                default:
                    break;
            }
            return string.Empty;
        }

        public string GetTemplateUsingSystemTemplates(string filename, bool stripFilename = true)
        {
            // Reset so that the exclusion search below uses only the file part found by this call.
            PartialMatch = string.Empty;

            string firstMatch = InternalGetTemplate(filename, stripFilename,  FilenameToTagTemplates.StandardTemplates.ToList());
            if (string.IsNullOrWhiteSpace(firstMatch))
            {
                return firstMatch;
            }

            string secondMatch = GetTemplateUsingSystemTemplatesExclusion(filename, PartialMatch, stripFilename);
            if (string.IsNullOrWhiteSpace(secondMatch))
            {
                return firstMatch;
            }

            // Both candidates are parsed without post-processors and then scored by
            // PickBetterTemplate.
            TemplateCandidate firstCandidate = BuildCandidate(firstMatch, filename, stripFilename);
            TemplateCandidate secondCandidate = BuildCandidate(secondMatch, filename, stripFilename);

            return StringToTagHelpers.PickBetterTemplate(firstCandidate, secondCandidate).Template;
        }

        private TemplateCandidate BuildCandidate(string template, string filename, bool stripFilename)
        {
            List<string> fieldsInTemplate = StringToTagHelpers.GetFieldsInTemplate(template);
            // The delete placeholder marks discarded text, so it is left out of the field list and
            // count.
            fieldsInTemplate.Remove(DELETE_FIELD);

            ResultSet resultSet = GetResultSet(template, filename, stripFilename, applyPostProcessors: false);
            int matchCount = StringToTagHelpers.MatchCount(resultSet);

            // True only when the first remaining field equals CurrentTrack, ignoring case.
            bool hasTrackInFront = fieldsInTemplate.Count > 0 &&
                                   _stringComparer.Equals(fieldsInTemplate[0], TRACK_FIELD);

            // For example, "{{track}} - {{artist}} - {{title}}" gives a hyphen count of 2 and
            // contains " - ".
            return new TemplateCandidate(
                template,
                fieldsInTemplate,
                fieldsInTemplate.Count,
                matchCount,
                fieldsInTemplate.Contains(REMIX_FIELD, _stringComparer),
                hasTrackInFront,
                template.Contains(" - "),
                template.Count(c => c == '-'));
        }
    }
}
