/*
 * Finds which country a piece of text mentions first and returns that country's display name. A
 * static table maps each display name to the spellings that count as a mention: native names,
 * adjectives, cities. ExtractFirstCountry joins every spelling into one case-insensitive
 * whole-word regex, takes the leftmost match in the text, and then scans the table again to find
 * which entry owns the matched spelling. The table is the only state, and it is only read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


using System;

namespace Helium.App.Classes;

public static class CountryExtractor
{
    /// <summary>
    /// Keys are the names returned to callers. Values are the spellings searched for, matched
    /// case-insensitively and as whole words. A spelling listed under two keys would always resolve
    /// to the first such key in enumeration order.
    /// </summary>
    private static readonly Dictionary<string, List<string>> _countries = new()
    {
        ["Afghanistan"] = new() { "Afghanistan" },
        ["Albania"] = new() { "Albania", "Shqipëri", "Shqipëria" },
        ["Algeria"] = new() { "Algeria", "Algérie", "الجزائر" },
        ["Andorra"] = new() { "Andorra" },
        ["Angola"] = new() { "Angola" },
        ["Antigua and Barbuda"] = new() { "Antigua and Barbuda" },
        ["Argentina"] = new() { "Argentina", "Argentinian" },
        ["Armenia"] = new() { "Armenia", "Հայաստան" },
        ["Australia"] = new() { "Australia", "Australian" },
        ["Austria"] = new() { "Austria", "Österreich", "Austrian" },
        ["Azerbaijan"] = new() { "Azerbaijan", "Azərbaycan" },
        ["Bahamas"] = new() { "Bahamas" },
        ["Bahrain"] = new() { "Bahrain", "البحرين" },
        ["Bangladesh"] = new() { "Bangladesh", "বাংলাদেশ" },
        ["Barbados"] = new() { "Barbados" },
        ["Belarus"] = new() { "Belarus", "Беларусь" },
        ["Belgium"] = new() { "Belgium", "Belgique", "België", "Belgien", "Brussels", "Belgian" },
        ["Belize"] = new() { "Belize" },
        ["Benin"] = new() { "Benin", "Bénin" },
        ["Bhutan"] = new() { "Bhutan", "འབྲུག" },
        ["Bolivia"] = new() { "Bolivia", "Bolivia (Estado Plurinacional de)" },
        ["Bosnia and Herzegovina"] = new() { "Bosnia and Herzegovina", "Bosna i Hercegovina" },
        ["Botswana"] = new() { "Botswana" },
        ["Brazil"] = new() { "Brazil", "Brasil", "Brazilian" },
        ["Brunei"] = new() { "Brunei", "بروني" },
        ["Bulgaria"] = new() { "Bulgaria", "България" },
        ["Burkina Faso"] = new() { "Burkina Faso" },
        ["Burundi"] = new() { "Burundi" },
        ["Cabo Verde"] = new() { "Cabo Verde", "Cape Verde" },
        ["Cambodia"] = new() { "Cambodia", "Kampuchea", "កម្ពុជា" },
        ["Cameroon"] = new() { "Cameroon", "Cameroun", "Camerún" },
        ["Canada"] = new() { "Canada", "Canadian" },
        ["Chad"] = new() { "Chad", "Tchad" },
        ["Chile"] = new() { "Chile" },
        ["China"] = new() { "China", "中华人民共和国", "Zhōnghuá Rénmín Gònghéguó", "中国" },
        ["Colombia"] = new() { "Colombia" },
        ["Comoros"] = new() { "Comoros", "Komori", "جزر القمر" },
        ["Congo (Congo-Brazzaville)"] = new() { "Congo", "Congo-Brazzaville" },
        ["Costa Rica"] = new() { "Costa Rica" },
        ["Croatia"] = new() { "Croatia", "Hrvatska" },
        ["Cuba"] = new() { "Cuba" },
        ["Cyprus"] = new() { "Cyprus", "Κύπρος", "Kıbrıs" },
        ["Czechia (Czech Republic)"] = new() { "Czechia", "Czech Republic", "Česko", "Česká republika", "Czech" },
        ["Denmark"] = new() { "Denmark", "Danmark", "Danish" },
        ["Djibouti"] = new() { "Djibouti", "جيبوتي" },
        ["Dominica"] = new() { "Dominica" },
        ["Dominican Republic"] = new() { "Dominican Republic", "República Dominicana" },
        ["Ecuador"] = new() { "Ecuador" },
        ["Egypt"] = new() { "Egypt", "مصر" },
        ["El Salvador"] = new() { "El Salvador" },
        ["Estonia"] = new() { "Estonia", "Eesti" },
        ["Eswatini (fmr. 'Swaziland')"] = new() { "Eswatini", "Swaziland" },
        ["Ethiopia"] = new() { "Ethiopia", "ኢትዮጵያ" },
        ["Finland"] = new() { "Finland", "Suomi", "Finnish" },
        ["France"] = new() { "France", "Frankreich", "French" },
        ["Germany"] = new() { "Germany", "Deutschland", "Berlin", "Hamburg", "Nuernberg", "German" },
        ["Greece"] = new() { "Greece", "Ελλάδα", "Greek" },
        ["Hungary"] = new() { "Hungary", "Magyarország", "Hungarian" },
        ["Iceland"] = new() { "Iceland", "Reykjavík", "Icelandic" },
        ["India"] = new() { "India", "भारत", "Bhārat" },
        ["Italy"] = new() { "Italy", "Italia", "Italian" },
        ["Ireland"] = new() { "Ireland", "Irish" },
        ["Israel"] = new() { "Israel", "Tel Aviv" },
        ["Japan"] = new() { "Japan", "日本", "Nippon", "Nihon", "Japanese" },
        ["Jamaica"] = new() { "Jamaica" },
        ["Moldavia"] = new() { "Moldavia" },
        ["Netherlands"] = new() { "Netherlands", "Nederland", "Dutch", "Holland" },
        ["New Zealand"] = new() { "New Zealand" },
        ["Norway"] = new() { "Norway", "Norge", "Noreg", "Norwegian" },
        ["Poland"] = new() { "Poland", "Polska" },
        ["Portugal"] = new() { "Portugal", "Lissabon", "Porto" },
        ["Romania"] = new() { "Romania", "Bucharest" },
        ["Russia"] = new() { "Russia", "Россия", "Russian" },
        ["Serbia"] = new() { "Serbia", "Serbian" },
        ["Singapore"] = new() { "Singapore" },
        ["Slovenia"] = new() { "Slovenia", "Slovenian" },
        ["Spain"] = new() { "Spain", "Espania", "Spanish" },
        ["Sweden"] = new() { "Sweden", "Sverige", "Swedish" },
        ["Switzerland"] = new() { "Switzerland", "Swiss" },
        ["Taiwan"] = new() { "Taiwan" },
        ["Ukraine"] = new() { "Ukraine" },
        ["United Kingdom"] = new() { "United Kingdom", "UK", "Britain", "England", "British", "London", "Scottish", "English", "Scotland" },
        ["United States"] = new() { "United States", "USA", "America", "NYC", "Los Angeles", "Chicago", "New York City", "American", "New York", " U.S." },
        ["Vietnam"] = new() { "Vietnam", "Việt Nam" },
        ["Zambia"] = new() { "Zambia" }
    };

    /// <summary>
    /// Returns the display name of the country mentioned earliest in the text, by position rather
    /// than by table order. For example, "Moved from Berlin to London" matches "Berlin" first and
    /// returns "Germany".
    /// </summary>
    public static string ExtractFirstCountry(string text)
    {
        // Null or empty input returns an empty string, while text with no match returns null.
        // Callers must handle both results.
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        // Each spelling is escaped so characters such as the parentheses in the Bolivia entry and
        // the dots in " U.S." are matched literally. Alternatives follow dictionary enumeration
        // order, and the same order decides which alternative wins when several start at the same
        // position.
        var allNames = string.Join("|", _countries.Values.SelectMany(names => names).Select(name => Regex.Escape(name)));
        // The word boundaries stop a spelling from matching inside a longer word, so "Chad" is not
        // found in "Chadwick". The boundaries also apply to the edges of spellings that begin or
        // end with a space or punctuation.
        var pattern = $@"\b({allNames})\b";
        // The pattern is rebuilt from the full table on every call, so any new spelling is
        // searched for as soon as it is in the table.
        var regex = new Regex(pattern, RegexOptions.IgnoreCase);
        // Match returns only the leftmost occurrence. At that position, the first alternative that
        // fits wins, not the longest one. "New York City" is listed before "New York", so it is
        // matched in full.
        var match = regex.Match(text);

        if (match.Success)
        {
            // match.Value keeps the casing found in the text, such as "GERMAN". The lookup
            // therefore compares without regard to case, so that value maps back to its entry.
            foreach (var kvp in _countries)
            {
                if (kvp.Value.Contains(match.Value, StringComparer.OrdinalIgnoreCase))
                {
                    return kvp.Key;
                }
            }
        }

        // Null is returned only when no spelling occurs anywhere in the text.
        return null;
    }
}
