/*
 * Shared string constants naming each track column, covering offsets, length and tag fields, so
 * every caller uses one spelling for each column name.
 */
namespace Helium.Splitter.Helpers;

public static class ColumnNames
{
    public const string StartOffset = "Start offset";
    public const string EndOffset = "End offset";
    public const string Length = "Length";
    public const string Artist = "Artist";
    public const string Title = "Title";
    public const string Subtitle = "Subtitle";
    public const string Remix = "Remix";
    public const string Album = "Album";
    public const string Genre = "Genre";
    public const string Comment = "Comment";
    public const string Year = "Year";
    
}
