/*
 * Kinds of advanced search field: value types, plus opening and closing parenthesis markers for
 * grouping conditions.
 */
namespace Helium.Abstractions.Types
{
    public enum AdvancedSearchType
    {
        Textual,
        Numeric,
        Boolean,
        Rating,
        ReleaseType,
        Quality,
        SongLength,
        Popularity,
        OpenPara,
        ClosePara,
        FileType,
        Date,
        Temperature,
    }
}
