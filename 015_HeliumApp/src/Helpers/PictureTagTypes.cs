using System;
using System.Collections.Generic;
using System.Linq;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Helpers;

/// <summary>
/// The picture types' display names in the order of ImPictureTypes, so a list index is the type's value.
/// </summary>
public static class PictureTagTypes
{
    public static List<string> PictureTypes =>
        Enum.GetValues(typeof(ImPictureTypes)).Cast<ImPictureTypes>().Select(TagHelpers.PictureTypeDisplayName).ToList();
}
