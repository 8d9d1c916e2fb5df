using Helium.Abstractions.Types;
using Helium.Dal.Core.Helpers;

namespace Helium.Api.Dal.Core.V4;

/// <summary>
/// Text checks used when building letter filters.
/// </summary>
internal static class StringExtensions
{
    public static bool IsAlpha(this string s) => DatabaseHelpers.IsAlpha(s);

    public static bool IsNumeric(this string s) => DatabaseHelpers.IsNumeric(s);

    /// <summary>
    /// SQL Server reads "[" in a LIKE pattern as the start of a character set, so it is escaped
    /// there; other engines take the pattern as it is.
    /// </summary>
    public static string FixBracketsForAccess(this string input, DatabaseTypes dbType) =>
        dbType == DatabaseTypes.SQLServer ? input.Replace("[", "[[]") : input;
}
