/*
 * Maps each extract mode to a placeholder template. Any mode not listed yields an empty string.
 */
namespace Helium.App.Classes;

public static class ExtractModeHelper
{
    public static string GetTemplate(ExtractModes extractMode)
    {
        // In these interpolated strings four braces give two, so Remix yields the literal text
        // {{title}} ({{remix}}). Nothing is substituted here.
        return extractMode switch
        {
            ExtractModes.Remix => $"{{{{title}}}} ({{{{remix}}}})",
            ExtractModes.Subtitle => $"{{{{title}}}} ({{{{subtitle}}}})",
            ExtractModes.RemixSubtitle => $"{{{{title}}}} ({{{{remix}}}})({{{{subtitle}}}})",
            ExtractModes.ArtistDashTitle => $"{{{{artist}}}}-{{{{title}}}}",
            ExtractModes.ArtistSlashTitle => $"{{{{artist}}}}/{{{{title}}}}",
            ExtractModes.TitleDashArtist => $"{{{{title}}}}-{{{{artist}}}}",
            ExtractModes.TitleSlashArtist => $"{{{{title}}}}/{{{{artist}}}}",
            ExtractModes.ArtistTitleFeat => $"{{{{artist}}}} - {{{{title}}}} ({{{{featuredartist}}}})",
            _ => string.Empty
        };
    }
}
