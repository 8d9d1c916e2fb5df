using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

/// <summary>
/// The status-bar texts the library views share.
/// </summary>
public static partial class GeneralAppHelpers
{
    /// <summary>"12 albums shown", with the number selected when one is given.</summary>
    public static string GenericAlbumStatus(int albumCount, int? selectedCount = null)
    {
        var text = $"{albumCount} {TranslationHelper.GetString("AlbumsLower")} {TranslationHelper.GetString("ShownLower")}";
        return selectedCount > 0 ? $"{text}, {selectedCount} {TranslationHelper.GetString("Selected")}" : text;
    }
}
