/*
 * Gives each artist display field its rendering kind, its text from a HeliumArtist and its
 * caption, and gives each artist sort option a matching property name. Captions also depend on the
 * artist: the IsArtist flag switches the year captions between a person's wording (Born/Died) and
 * a group's (Formed/Disbanded). That choice matches the Artist/Group text that ContentByField
 * returns for the IsArtist field. Unlisted enum values fall to defaults of Text or an empty
 * string.
 */
using Helium.App.Models.Templates;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using System;

namespace Helium.Models
{
    public static class ArtistViewTemplateHelpers
    {
        /// <summary>
        /// Only the website becomes a Url and the two year fields become year links; everything
        /// else, including unlisted values, is plain Text.
        /// </summary>
        public static ArtistTemplateFieldTypes GetFieldType(ArtistVisualFields f)
        {
            switch (f)
            {
                case ArtistVisualFields.Artist: return ArtistTemplateFieldTypes.Text;
                case ArtistVisualFields.ArtistUrl: return ArtistTemplateFieldTypes.Url;
                case ArtistVisualFields.BornName: return ArtistTemplateFieldTypes.Text;
                case ArtistVisualFields.Country: return ArtistTemplateFieldTypes.Text;
                case ArtistVisualFields.IsArtist: return ArtistTemplateFieldTypes.Text;
                case ArtistVisualFields.TotalTracks: return ArtistTemplateFieldTypes.Text;
                case ArtistVisualFields.SortOrder: return ArtistTemplateFieldTypes.Text;
                case ArtistVisualFields.FormedBornYear: return ArtistTemplateFieldTypes.YearLink;
                case ArtistVisualFields.DisabandedDiedYear: return ArtistTemplateFieldTypes.YearLink;
                default: return ArtistTemplateFieldTypes.Text;
            }
        }

        public static string ContentByField(ArtistVisualFields f, HeliumArtist artist)
        {
            switch (f)
            {
                case ArtistVisualFields.Artist: return artist.ArtistName;
                case ArtistVisualFields.Country: return artist.Country;
                // Formed and Disbanded are converted with ToString and no check for an unset
                // value, unlike the album recording year, so whatever they hold is printed.
                case ArtistVisualFields.FormedBornYear: return artist.Formed.ToString();
                case ArtistVisualFields.DisabandedDiedYear: return artist.Disbanded.ToString();
                case ArtistVisualFields.ArtistUrl: return artist.ArtistUrl;
                case ArtistVisualFields.BornName: return artist.BornName;
                // The flag becomes a word: true gives "Artist" and false gives "Group".
                case ArtistVisualFields.IsArtist: {
                    if (artist.IsArtist) return "Artist";
                    return "Group";
                }
                case ArtistVisualFields.TotalTracks: return artist.TotalItems.ToString();
                case ArtistVisualFields.SortOrder: return artist.ArtistSortOrder;
                default: return string.Empty;
            }
        }

        public static string VisualFieldToString(ArtistVisualFields f, HeliumArtist artist)
        {
            switch (f)
            {
                case ArtistVisualFields.Artist: return "Artist";
                case ArtistVisualFields.Country: return "Country";
                // One field gets a caption chosen by artist type: with IsArtist true
                // FormedBornYear reads "Born", and with false it reads "Formed". The next case
                // does the same with "Died" and "Disbanded".
                case ArtistVisualFields.FormedBornYear: {
                    if (artist.IsArtist) return "Born";
                    return "Formed";
                }
                case ArtistVisualFields.DisabandedDiedYear: {
                    if (artist.IsArtist) return "Died";
                    return "Disbanded";
                }
                case ArtistVisualFields.ArtistUrl: return "Website";
                case ArtistVisualFields.BornName: return "Born name";
                case ArtistVisualFields.IsArtist: return "Type";
                case ArtistVisualFields.TotalTracks: return "Total tracks";
                case ArtistVisualFields.SortOrder: return "Sort order";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Maps a sort option to a name string that can differ from the option's own name. For
        /// example, TotalTracks maps to "TotalItems" and the year options map to "Formed" and
        /// "Disbanded", the HeliumArtist properties that ContentByField reads. Unlisted options
        /// return an empty string.
        /// </summary>
        public static string SortFieldToPropertyName(ArtistViewSortFields sf)
        {
            switch (sf)
            {
                case ArtistViewSortFields.ArtistName: return "ArtistName";
                case ArtistViewSortFields.DisabandedDiedYear: return "Disbanded";
                case ArtistViewSortFields.FormedBornYear: return "Formed";
                case ArtistViewSortFields.Rating: return "rating";
                case ArtistViewSortFields.TotalTracks: return "TotalItems";
                default: return string.Empty;
            }
        }
    }
}
