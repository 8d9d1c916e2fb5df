/*
 * Turns file and folder names into tag values by matching them against templates that contain
 * double-brace placeholders. A template is upper-cased and regex-escaped, and its placeholders are
 * replaced by named capture groups. The input is cleaned by GetStrippedFilename according to the
 * parse mode and the settings lists. Both sides are compared with an EOL marker appended, so the
 * pattern must cover the whole input. GetTemplate picks the first user or built-in directory
 * template that matches, and GetResultSet copies each captured group into the ResultSet property
 * of the same name; every step reads the one settings object that UpdateSettings changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Helium.Business.StringToTag.Helpers;
using Helium.Business.StringToTag.Models;

namespace Helium.Business.StringToTag
{
    public class StringToTag
    {
        private readonly StringToTagSettings _stringToTagSettings;

        /// <summary>
        /// Each placeholder becomes a group named after the field's Name. String groups accept any
        /// run of characters except a backslash, so a field never spans a folder separator, and int
        /// groups accept digits only. With two string fields joined by " - " and input "A - B - C",
        /// greedy groups give "A - B" and "C", while lazy groups give "A" and "B - C".
        /// </summary>
        private const string REGEX_STRING_GREEDY = @"(?<{0}>[^\\]+)";
        private const string REGEX_INT_GREEDY = @"(?<{0}>[\d]+)";
        private const string REGEX_STRING_LAZY = @"(?<{0}>[^\\]+?)";
        private const string REGEX_INT_LAZY = @"(?<{0}>[\d]+?)";
        /// <summary>
        /// A literal marker appended to both pattern and input to force a match to the very end of
        /// the input. It is matched case-sensitively, so an "eol" inside a name does not end a field.
        /// </summary>
        private const string REGEX_EOL = @"EOL";

        public StringToTag() : this(ParseMode.Normal) { }

        /// <summary>
        /// Starts from DefaultInit, so greedy matching stays on until UpdateSettings changes it.
        /// </summary>
        public StringToTag(ParseMode parseMode)
        {
            _stringToTagSettings = new StringToTagSettings();
            _stringToTagSettings.DefaultInit();
            _stringToTagSettings.ParseMode = parseMode;
        }

        public void UpdateSettings(ParseMode parseMode, bool greedy)
        {
            _stringToTagSettings.ParseMode = parseMode;
            _stringToTagSettings.GreedyMode = greedy;

        }
        /// <summary>
        /// Returns field Names in the order their placeholders first appear. Upper-casing the
        /// template first makes the placeholder test ignore case on the template side, and a
        /// placeholder that occurs twice is listed once, at its first position.
        /// </summary>
        public List<string> GetFieldsInTemplate(string template)
        {

            template = template.ToUpperInvariant();

            var fieldsInTemplate = new List<string>();

            foreach (var tf in StringToTagHelpers.TemplateFields)
            {
                if (template.Contains(tf.Value))
                {
                    fieldsInTemplate.Add(tf.Value);
                }
            }

            var sortItems = new List<SortItem>();

            foreach (var tf in fieldsInTemplate)
            {
                var sortItem = new SortItem();
                sortItem.Index = template.IndexOf(tf, StringComparison.InvariantCultureIgnoreCase);
                sortItem.Name = tf;
                sortItems.Add(sortItem);
            }

            // Example: placeholders found at positions 12 and 0 are returned as the field at 0
            // first, then the field at 12.
            sortItems = sortItems.OrderBy(x => x.Index).ToList();

            fieldsInTemplate.Clear();

            foreach (var sortItem in sortItems)
            {
                // Maps each placeholder back to its field so the result holds Names rather than
                // braced Values.
                var templateField = StringToTagHelpers.TemplateFields.FirstOrDefault(x => x.Value.Equals(sortItem.Name));
                if (templateField != null)
                {
                    fieldsInTemplate.Add(templateField.Name);
                }
            }

            return fieldsInTemplate;

        }
        /// <summary>
        /// Runs both sides through the same conversions GetResultSet uses, so a true result means
        /// GetResultSet will capture from the same stripped text.
        /// </summary>
        public bool CheckTemplateMatch(string template, string filename)
        {

            template = TemplateToRegExp(template);
            filename = GetStrippedFilename(filename);

            return TestRegex(template, filename);
        }
        
        /// <summary>
        /// User templates are tried first, in list order, and win over built-in ones. In FullPath
        /// mode every ordered pair of directory templates is tried with the outer one first, so n
        /// built-ins cost up to n×n checks. The other modes try each template alone, and list order
        /// sets precedence.
        /// </summary>
        public string GetTemplate(string filename)
        {

            foreach (var userTemplate in _stringToTagSettings.UserDefinedTemplates)
            {
                if (CheckTemplateMatch(userTemplate, filename))
                {
                    return userTemplate;
                }
            }
            

            switch (_stringToTagSettings.ParseMode)
            {
                case ParseMode.FullPath:
                    foreach (var dirTemplate in StringToTagHelpers.DirTemplates)
                    {
                        foreach (var subDirTemplate in StringToTagHelpers.DirTemplates)
                        {
                            if (CheckTemplateMatch(dirTemplate + subDirTemplate, filename))
                            {
                                return dirTemplate + subDirTemplate;
                            }
                        }
                    }
                    break;
                case ParseMode.Normal:
                case ParseMode.Custom:
                    foreach (var dirTemplate in StringToTagHelpers.DirTemplates)
                    {
                        if (CheckTemplateMatch(dirTemplate, filename))
                        {
                            return dirTemplate;
                        }
                    }
                    break;
            }

            // No match, return empty string
            return string.Empty;
        }
        /// <summary>
        /// When the template does not match, the returned ResultSet has Match false and every tag
        /// left null.
        /// </summary>
        public ResultSet GetResultSet(string template, string filename)
        {

            var result = new ResultSet();

            if (CheckTemplateMatch(template, filename))
            {
                filename = GetStrippedFilename(filename);

                // Built here without TestRegex's try block because CheckTemplateMatch has already
                // compiled this same pattern without error.
                var regex = new Regex(TemplateToRegExp(template) + "(?-i:" + REGEX_EOL + ")", RegexOptions.IgnoreCase); // require filename to (exactly) match template - adding $ to end of regex seems to prevent greedy matching in .NET :(
                
                if (regex.IsMatch(filename + REGEX_EOL))
                {
                    var matches = regex.Matches(filename + REGEX_EOL);
                    if (matches.Count > 0)
                    {
                        result.Match = true;

                        // A field with no ResultSet property of its name is skipped. A field
                        // absent from the template has no such group, so the indexer returns an
                        // unsuccessful group with empty text, and the property becomes an empty
                        // string rather than null. The literal %space becomes a space before the
                        // value is trimmed.
                        foreach(var templateField in StringToTagHelpers.TemplateFields)
                        {
                            var p = typeof(ResultSet).GetProperty(templateField.Name);
                            if (p != null)
                                p.SetValue(result, matches[0].Groups[templateField.Name].ToString().Replace("%space", " ").Trim(), null);
                        }
                    }
                }
            }

            return result;
        }        
        
        #region Private methods

        /// <summary>
        /// Upper-casing first makes placeholders match regardless of case. Literal template text is
        /// upper-cased too, so the regex is matched ignoring case.
        /// </summary>
        private string TemplateToRegExp(string fn2TTemplate)
        {

            fn2TTemplate = fn2TTemplate.ToUpperInvariant();
            fn2TTemplate = EscapeString(fn2TTemplate); // this needs to be done before doing replacements with capture group regexps (otherwise, this will escape the regexps)

            // Only int and string fields are converted, so a placeholder of any other type stays
            // literal text. Replace swaps every occurrence, so a placeholder repeated in the
            // template produces a repeated group name.
            foreach (var templateField in StringToTagHelpers.TemplateFields)
            {
                if (templateField.DataType == typeof(int))
                {
                    fn2TTemplate = fn2TTemplate.Replace(templateField.Value, string.Format(_stringToTagSettings.GreedyMode ? REGEX_INT_GREEDY : REGEX_INT_LAZY, templateField.Name));
                }

                if (templateField.DataType == typeof(string))
                {
                    fn2TTemplate = fn2TTemplate.Replace(templateField.Value, string.Format(_stringToTagSettings.GreedyMode ? REGEX_STRING_GREEDY : REGEX_STRING_LAZY, templateField.Name));
                }
            }

            return fn2TTemplate;
        }

        private bool TestRegex(string regexpStr, string str)
        {
            try
            {
                // Template text that still forms an invalid pattern makes the constructor throw,
                // and that case is reported as no match.
                var regex = new Regex(regexpStr + "(?-i:" + REGEX_EOL + ")", RegexOptions.IgnoreCase); // require string to (exactly) match regexp - adding $ to end of regex seems to prevent greedy matching in .NET :(
                return regex.IsMatch(str + REGEX_EOL); 
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        private string EscapeString(string str)
        {
            // Backslashes are doubled before the other escapes insert theirs. Done later, it would
            // turn "\." into "\\.", which matches a backslash followed by any character. The
            // doubled form matches the literal backslash that separates folders.
            str = str.Replace("\\", "\\\\"); // # must be first
            str = str.Replace(".", "\\.");
            str = str.Replace("[", "\\[");
            str = str.Replace("]", "\\]");
            str = str.Replace("(", "\\(");
            str = str.Replace(")", "\\)");
            str = str.Replace("/", "\\/");
            str = str.Replace("?", "\\?");
            return str;
        }

        #endregion

        /// <summary>
        /// Normal mode keeps only the last path segment, so folder names never reach the template,
        /// and falls back to the whole string if Path.GetFileName throws. FullPath and Custom pass
        /// the whole string on.
        /// </summary>
        public string GetStrippedFilename(string filename)
        {

            switch (_stringToTagSettings.ParseMode)
            {
                case ParseMode.Normal:
                    // try to determine if filename is a directory path
                    try
                    {
                        var path = Path.GetFileName(filename);
                        filename = StripFilename(path);
                    }
                    catch
                    {
                        // the string did not contain a file part, which means it is (IS USUALLY!) a foldername instead
                        filename = StripFilename(filename);
                    }
                    break;

                case ParseMode.FullPath:
                    filename = StripFilename(filename);
                    break;

                case ParseMode.Custom:
                    filename = StripFilename(filename);
                    break;
            }

            return filename;
        }

        #region Private methods

        /// <summary>
        /// Cleanup runs in a fixed order: extension removal (skipped in Custom), then RemoveList,
        /// RemoveEndList and ReplaceList, so replacements see text already shortened by removals.
        /// Any exception returns the text as far as it was cleaned.
        /// </summary>
        private string StripFilename(string filename)
        {

            try
            {

                if (_stringToTagSettings.ParseMode != ParseMode.Custom)
                {
                    filename = StripExtension(filename);
                }

                foreach (var itemToRemove in _stringToTagSettings.RemoveList)
                {
                    // Removes every ordinal, case-sensitive occurrence. Searching again after each
                    // removal also catches occurrences formed when the remaining text joins up.
                    var index = filename.IndexOf(itemToRemove, StringComparison.Ordinal);
                    while (index > -1)
                    {
                        filename = filename.Remove(index, itemToRemove.Length);
                        index = filename.IndexOf(itemToRemove, StringComparison.Ordinal);
                    }
                }

                foreach (var itemToRemove in _stringToTagSettings.RemoveEndList)
                {
                    var index = filename.IndexOf(itemToRemove, StringComparison.InvariantCultureIgnoreCase);
                    // Strips only while the item's first case-insensitive occurrence lies exactly
                    // at the end; for example "Song_copy" with "_COPY" becomes "Song".
                    while (index != -1 && index == filename.Length - itemToRemove.Length)
                    {
                        // found string at end of input string, strip it!
                        filename = filename.Remove(index, itemToRemove.Length);

                        index = filename.IndexOf(itemToRemove, StringComparison.InvariantCultureIgnoreCase);
                    }
                }

                foreach (var itemToReplace in _stringToTagSettings.ReplaceList)
                {
                    filename = filename.Replace(itemToReplace.Original, itemToReplace.Replacement);
                }

                return filename;

            }
            catch
            {
                return filename;
            }

        }

        #endregion

        /// <summary>
        /// FullPath keeps the folder and drops only the extension, so "C:\Music\a.mp3" gives
        /// "C:\Music\a". Other modes drop the folders as well.
        /// </summary>
        public string StripExtension(string str)
        {
            if (_stringToTagSettings.ParseMode == ParseMode.FullPath)
            {
                return Path.GetDirectoryName(str) + "\\" + Path.GetFileNameWithoutExtension(str);
            }
            else
            {
                return Path.GetFileNameWithoutExtension(str);
            }
        }
    }
}
