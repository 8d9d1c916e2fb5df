using System;
using System.Linq;
using Helium.App.Models;

namespace Helium.App.Helpers;

/// <summary>
/// Builds a sort-order value from a name: a leading word of the sort-order word list (HeliumGlobal.SortOrderWords,
/// e.g. "The,DJ,MC") moves to the end, so "The Beatles" sorts as "Beatles, The".
/// </summary>
public static class SortOrderHelper
{
    public static string GetSortOrder(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return value;
        var text = value.Trim();
        var words = (HeliumGlobal.Instance.SortOrderWords ?? string.Empty)
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var word = words.FirstOrDefault(w => text.Length > w.Length && text[w.Length] == ' ' &&
                                             text.StartsWith(w, StringComparison.CurrentCultureIgnoreCase));
        return word == null ? text : $"{text[(word.Length + 1)..].TrimStart()}, {text[..word.Length]}";
    }
}
