/*
 * Enums for artist templates and the artist view. They cover the fields a template can show, how
 * each is rendered (text, year link or URL), and the grouping and sort choices.
 */
using System.Windows.Controls;
using Helium.App.Models.Properties;

namespace Helium.App.Models.Templates
{
#nullable enable
#pragma warning disable CS1591
    public enum ArtistVisualFields
    {
        None = 0, // Must be here for default record to show none.
        Artist = 1,
        Country = 2,
        FormedBornYear = 3,
        DisabandedDiedYear = 4,
        ArtistUrl = 5,
        BornName = 6,
        IsArtist = 7,
        TotalTracks = 8,
        SortOrder = 9
    }


    public enum ArtistTemplateFieldTypes
    {
        Text = 0,
        YearLink = 1,
        Url = 2
    }

    // Grouping and Sorting
    public enum ArtistViewGroupingFields
    {
        None = 0,
        ArtistFirstLetter = 1,
        Country = 2,
        Label = 3,
        FormedBornYear = 4,
        DisabandedDiedYear = 5,
        Genre = 6,
        ReleaseYear = 7
    }

    /// <summary>
    /// FormedBornYear is 4 in ArtistViewGroupingFields but 2 here, so a value from one enum cannot
    /// stand for the same name in the other.
    /// </summary>
    public enum ArtistViewSortFields
    {
        None = 0,
        ArtistName = 1,
        FormedBornYear = 2,
        DisabandedDiedYear = 3,
        Rating = 4,
        TotalTracks = 5
    }
    
    #pragma warning restore CS1591
    #nullable restore
}
