/*
 * Artist grouping modes, plus the sub-groupings inside an artist, where Custom1 to Custom10 take
 * the values 9 to 18.
 */
namespace Helium.App.Models.Types
{
    public enum ArtistGroupModes
    {
        None = 0,
        ArtistLetter = 1,
        Country = 2,
        Formed = 3,
        Disbanded = 4,
        TotalItems = 5,
        Rating = 6,
        Genre = 7,
    }

    /// <summary>
    /// ReleaseType is 0, so it is what a default ArtistSubGroup value holds.
    /// </summary>
    public enum ArtistSubGroup
    {
        ReleaseType = 0,
        ReleaseYear = 1,
        Genre = 2,
        Publisher = 3,
        Tempo = 4,
        Mood = 5,
        Preference = 6,
        Situation = 7,
        PartOfSeries = 8,
        Custom1= 9,
        Custom2= 10,
        Custom3= 11,
        Custom4= 12,
        Custom5= 13,
        Custom6= 14,
        Custom7= 15,
        Custom8= 16,
        Custom9= 17,
        Custom10= 18,
    }
}
