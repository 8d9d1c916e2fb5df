/*
 * Holds one row of the tag comparison grid: a track label and number, the property compared, and
 * its old and new values.
 */
namespace Helium.App.Features.TagDownloader
{
  public class TdDiffItem
  {
    public string Track { get; set; }
    public string PropertyName { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public int TrackNumber { get; set; }
  }
}
