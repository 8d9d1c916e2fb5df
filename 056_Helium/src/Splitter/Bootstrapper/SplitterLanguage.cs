namespace Helium.Splitter.Bootstrapper;

/// <summary>
/// A language the Splitter can show: its name in the options window and its resource file in the language folder.
/// </summary>
public class SplitterLanguage
{
    public string DisplayName { get; set; }

    public string Filename { get; set; }
}
