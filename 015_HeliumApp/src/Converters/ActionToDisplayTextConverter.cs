/*
 * Turns a context-menu action enum value into translated display text for a one-way binding. The
 * action's name serves as the translation key, except for three actions with their own keys.
 */
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Helium.App.Converters;

public class ActionToDisplayTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        CustomContextMenuItemAction action;
        if (value is CustomContextMenuItemAction)
        {
            action = (CustomContextMenuItemAction)value;
        }
        else
        {
            // Values that are not an action are shown as their own text, untranslated.
            return value.ToString();
        }

        var actionString = action.ToString();

        // FileSynchronization, AlbumPictureManager and ArtistPictureManager use keys ending in
        // Menu. Every other action looks up its own name, so a new action needs a translation key
        // equal to its name.
        switch (actionString)
        {
            case "FileSynchronization":
                return TranslationHelper.GetString("FileSyncMenu", StringCasing.Normal);
            case "AlbumPictureManager":
                return TranslationHelper.GetString("AlbumPictureManagerMenu", StringCasing.Normal);
            case "ArtistPictureManager":
                return TranslationHelper.GetString("ArtistPictureManagerMenu", StringCasing.Normal);
            default:
                return TranslationHelper.GetString(actionString, StringCasing.Normal);
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
