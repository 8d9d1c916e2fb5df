namespace Helium.App.Features.TagToFilename.Models;

/// <summary>
/// One entry of a placeholder menu: the text shown and the placeholder it inserts (e.g. "{{artist}}").
/// </summary>
public class MenuItem
{
    public string Text { get; set; }
    public string Value { get; set; }
}
