/*
 * Maps an item to the label of its group: artists, albums and tracks get a translated heading, a
 * ShowMoreItem supplies its own text, and anything else gets "Other".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Models;

namespace Helium.App.UserControls;

public class TypeToGroupConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        switch ( value )
        {
            case HeliumArtist:
                return TranslationHelper.GetString( "Artists", StringCasing.Normal );
            case HeliumAlbum:
                return TranslationHelper.GetString( "Albums", StringCasing.Normal );
            case HeliumTrack:
                return TranslationHelper.GetString( "Tracks", StringCasing.Normal );
            // GroupType is returned as is, without passing through TranslationHelper.
            case ShowMoreItem item:
                return item.GroupType;
            default:
                // This fallback is a fixed literal and is not translated.
                return "Other";
        }
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        // Binding back throws, so this converter only works in one-way bindings.
        throw new NotImplementedException();
    }
}
