/*
 * Keeps the current album-details column layout in static properties: a width and a visibility
 * flag for each track column, plus the left-to-right slot order. SetFromFile reads the saved
 * column list once, copies Width and Visible from each entry found by its exact column name, then
 * calls SetOrder on the same list. SetOrder rewrites SlotColumns and TrackColumnSlots together, so
 * the two always describe the same order. Until SetFromFile runs, widths are 0, flags are false
 * and the slots follow the canonical TrackColumns order.
 */
using System.Linq;
using Helium.App.Models.Types;

namespace Helium.App.Models.Classes;

public static partial class AlbumDetailsColumnHolder
{
    /// <summary>
    /// Each width is set only when a saved entry with the matching name exists; otherwise it keeps
    /// its previous value, which is 0 before the first load.
    /// </summary>
    public static double Artist { get; set; }
    public static double Title { get; set; }
    public static double Genre { get; set; }
    public static double Duration { get; set; }
    public static double Track { get; set; }
    public static double Cd { get; set; }
    public static double Bpm { get; set; }
    public static double Bitrate { get; set; }
    public static double Freq { get; set; }
    public static double FileType { get; set; }
    public static double Path { get; set; }
    public static double Filename { get; set; }
    public static double Custom1 { get; set; }
    public static double Custom2 { get; set; }
    public static double Custom3 { get; set; }
    public static double Custom4 { get; set; }
    public static double Custom5 { get; set; }
    public static double Custom6 { get; set; }
    public static double Custom7 { get; set; }
    public static double Custom8 { get; set; }
    public static double Custom9 { get; set; }
    public static double Custom10 { get; set; }
    public static double Mood { get; set; }
    public static double Preference { get; set; }
    public static double Situation { get; set; }
    public static double Temperature { get; set; }
    public static double InitialKey { get; set; }
    /// <summary>
    /// FavouriteVisible and RatingVisible have no width partner, so for those two columns only
    /// visibility is taken from the file.
    /// </summary>
    public static bool FavouriteVisible { get; set; }
    public static bool ArtistVisible { get; set; }
    public static bool TitleVisible { get; set; }
    public static bool GenreVisible { get; set; }
    public static bool DurationVisible { get; set; }
    public static bool RatingVisible { get; set; }
    public static bool TrackVisible { get; set; }
    public static bool CdVisible { get; set; }
    public static bool BpmVisible { get; set; }
    public static bool BitrateVisible { get; set; }
    public static bool FreqVisible { get; set; }
    public static bool FileTypeVisible { get; set; }
    public static bool PathVisible { get; set; }
    public static bool FilenameVisible { get; set; }
    public static bool Custom1Visible { get; set; }
    public static bool Custom2Visible { get; set; }
    public static bool Custom3Visible { get; set; }
    public static bool Custom4Visible { get; set; }
    public static bool Custom5Visible { get; set; }
    public static bool Custom6Visible { get; set; }
    public static bool Custom7Visible { get; set; }
    public static bool Custom8Visible { get; set; }
    public static bool Custom9Visible { get; set; }
    public static bool Custom10Visible { get; set; }
    public static bool MoodVisible { get; set; }
    public static bool PreferenceVisible { get; set; }
    public static bool SituationVisible { get; set; }
    public static bool TemperatureVisible { get; set; }
    public static bool InitialKeyVisible { get; set; }


    /// <summary>
    /// Starts as a copy of the canonical TrackColumns order so the lookup below works before any
    /// file is read. It must stay declared above TrackColumnSlots: static initializers run in
    /// textual order, and BuildSlotLookup would otherwise receive null.
    /// </summary>
    public static string[] SlotColumns { get; private set; } = AlbumDetailsViewColumns.TrackColumns.ToArray();
    /// <summary>
    /// Indexed by a column's position in TrackColumns; each value is that column's slot in
    /// SlotColumns, or -1 when the column has no slot.
    /// </summary>
    public static int[] TrackColumnSlots { get; private set; } = BuildSlotLookup(SlotColumns);

    /// <summary>
    /// For example, with TrackColumns [A, B, C] and slotColumns [C, A], the result is [1, -1, 0]: A
    /// is in slot 1, B has no slot, and C is in slot 0.
    /// </summary>
    private static int[] BuildSlotLookup(string[] slotColumns) =>
        AlbumDetailsViewColumns.TrackColumns
            .Select(c => System.Array.IndexOf(slotColumns, c))
            .ToArray();

    public static void SetFromFile()
    {
        // This single list feeds both the width and visibility lookups below and the later
        // ordering step, so all of them see the same snapshot.
        var columns = AlbumDetailsViewColumns.LoadColumns();

        // FirstOrDefault returns the first entry whose name matches exactly. Later duplicates are
        // ignored, and a missing name leaves both properties untouched.
        var columnItem = columns.FirstOrDefault(x => x.ColumnName == "FavColumn");
        if (columnItem != null)
        {
            // This entry has no width property, so its Width value is dropped.
            FavouriteVisible = columnItem.Visible;

        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "ArtistColumn");
        if (columnItem != null)
        {
            Artist = columnItem.Width;
            ArtistVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "TitleColumn");
        if (columnItem != null)
        {
            Title = columnItem.Width;
            TitleVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "GenreColumn");
        if (columnItem != null)
        {
            Genre = columnItem.Width;
            GenreVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "DurationColumn");

        if (columnItem != null)
        {
            Duration = columnItem.Width;
            DurationVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "RatingColumn");

        if (columnItem != null)
        {
            // As with the favourite column, only the flag is stored; the saved width is not kept.
            RatingVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "TrackColumn");

        if (columnItem != null)
        {
            Track = columnItem.Width;
            TrackVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "CdColumn");

        if (columnItem != null)
        {
            Cd = columnItem.Width;
            CdVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "BpmColumn");

        if (columnItem != null)
        {
            Bpm = columnItem.Width;
            BpmVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "BitrateColumn");

        if (columnItem != null)
        {
            Bitrate = columnItem.Width;
            BitrateVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "FreqColumn");

        if (columnItem != null)
        {
            Freq = columnItem.Width;
            FreqVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "FileTypeColumn");

        if (columnItem != null)
        {
            FileType = columnItem.Width;
            FileTypeVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "PathColumn");

        if (columnItem != null)
        {
            Path = columnItem.Width;
            PathVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "FilenameColumn");

        if (columnItem != null)
        {
            Filename = columnItem.Width;
            FilenameVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom1Column");

        if (columnItem != null)
        {
            Custom1 = columnItem.Width;
            Custom1Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom2Column");

        if (columnItem != null)
        {
            Custom2 = columnItem.Width;
            Custom2Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom3Column");

        if (columnItem != null)
        {
            Custom3 = columnItem.Width;
            Custom3Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom4Column");

        if (columnItem != null)
        {
            Custom4 = columnItem.Width;
            Custom4Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom5Column");

        if (columnItem != null)
        {
            Custom5 = columnItem.Width;
            Custom5Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom6Column");

        if (columnItem != null)
        {
            Custom6 = columnItem.Width;
            Custom6Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom7Column");

        if (columnItem != null)
        {
            Custom7 = columnItem.Width;
            Custom7Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom8Column");

        if (columnItem != null)
        {
            Custom8 = columnItem.Width;
            Custom8Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom9Column");

        if (columnItem != null)
        {
            Custom9 = columnItem.Width;
            Custom9Visible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "Custom10Column");

        if (columnItem != null)
        {
            Custom10 = columnItem.Width;
            Custom10Visible = columnItem.Visible;
        }


        columnItem = columns.FirstOrDefault(x => x.ColumnName == "MoodColumn");

        if (columnItem != null)
        {
            Mood = columnItem.Width;
            MoodVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "PreferenceColumn");

        if (columnItem != null)
        {
            Preference = columnItem.Width;
            PreferenceVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "SituationColumn");

        if (columnItem != null)
        {
            Situation = columnItem.Width;
            SituationVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "TemperatureColumn");

        if (columnItem != null)
        {
            Temperature = columnItem.Width;
            TemperatureVisible = columnItem.Visible;
        }

        columnItem = columns.FirstOrDefault(x => x.ColumnName == "InitialKeyColumn");

        if (columnItem != null)
        {
            InitialKey = columnItem.Width;
            InitialKeyVisible = columnItem.Visible;
        }

        // This runs last. It uses the same list but reads DisplayIndex instead of Width and
        // Visible, so it does not depend on the copies above.
        SetOrder(columns);
    }

    /// <summary>
    /// Takes the slot order from the saved columns (by DisplayIndex); columns that are not track
    /// columns are skipped.
    /// </summary>
    private static void SetOrder(List<ColumnItem> columns)
    {
        // OrderBy is stable, so entries that share a DisplayIndex keep their order from the file.
        // A track column that is absent from the file gets no slot, and an empty file leaves
        // SlotColumns empty.
        SlotColumns = columns.Where(c => System.Array.IndexOf(AlbumDetailsViewColumns.TrackColumns, c.ColumnName) >= 0)
            .OrderBy(c => c.DisplayIndex)
            .Select(c => c.ColumnName)
            .ToArray();
        // This is rebuilt immediately so TrackColumnSlots never refers to the previous
        // SlotColumns.
        TrackColumnSlots = BuildSlotLookup(SlotColumns);
    }
}
