/*
 * Compares the tags of library tracks with downloaded tags and shows the differences per track in
 * a grid, or a note when there are none. ShowDiffs checks the track counts, stores both lists and
 * a row offset through Init, and opens the window modally. The Loaded handler then builds the rows
 * in InitOnLoad. Differs decides the grid rows for artist, title, remix and album, while
 * CellDiffers and ValueDiffers compare any downloaded property by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;
using Helium.App.UserControls;
using TagItem = Helium.App.Types.TagItem;

namespace Helium.App.Features.TagDownloader
{
  /// <summary>
  /// Interaction logic for TdDiffWindow.xaml
  /// </summary>
  public partial class TdDiffWindow
  {
    #region Fields

    private List<TagItem> _originalTags;
    private List<TagItem> _newTags;
    private int _rowOffset;

    #endregion

    public static void ShowDiffs(List<TagItem> originalTags, List<TagItem> newTags, int selectedCount, int rowOffset)
    {
      // Refuses only when the counts disagree and the download also differs from the selected
      // count: 10 library tracks, 12 downloaded and 12 selected still opens the window.
      if (originalTags.Count != newTags.Count && newTags.Count != selectedCount)
      {
        var sb = new StringBuilder();
        sb.AppendLine("Track count differs, cannot compare data.");
        sb.AppendLine("");
        sb.AppendLine($"\tAlbum in library has {originalTags.Count} tracks");
        sb.AppendLine($"\tDownloaded album has {newTags.Count} tracks");
        MessageBox.Show(sb.ToString());
        return;
      }

      var win = new TdDiffWindow();
      win.Init(originalTags, newTags, rowOffset);
      win.ShowDialog();
    }

    #region Constructors

    public TdDiffWindow()
    {
      InitializeComponent();
      Owner = (Window)Application.Current.MainWindow;
    }

    public void Init(List<TagItem> originalTags, List<TagItem> newTags, int rowOffset)
    {
      _originalTags = originalTags;
      _newTags = newTags;
      _rowOffset = rowOffset;
    }

    #endregion

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    public void InitOnLoad(List<TagItem> originalTags, List<TagItem> newTags, int rowOffset)
    {
      try
      {
        var trackNr = 0;
        var itemList = new List<TdDiffItem>();
        foreach (var newItem in newTags)
        {
          // The offset shifts which library track each downloaded track is paired with: offset 2
          // pairs the first downloaded track with library index 2.
          var idx = trackNr + rowOffset;
          if (idx >= 0 && idx < originalTags.Count)
          {
            var orgItem = originalTags[trackNr + rowOffset];
            var artistDiffers = false;
            var titleDiffers = false;
            var albumDiffers = false;

            if (orgItem != null)
            {
              var orgArtist = newItem.ArtistString;
              // Each flag is the negation of Differs and is negated again below, so a row is added
              // exactly when Differs returns true.
              artistDiffers = !Differs(newItem, orgItem, "Artist");
              titleDiffers = !Differs(newItem, orgItem, "Title");
              albumDiffers = !Differs(newItem, orgItem, "Album");

              if (!artistDiffers)
                itemList.Add(new()
                {
                  Track = $"Track {trackNr + 1}",
                  PropertyName = "Artist",
                  OldValue = orgItem.Artist,
                  NewValue = orgArtist,
                  TrackNumber = trackNr + 1
                });

              if (!titleDiffers)
                itemList.Add(new()
                {
                  Track = $"Track {trackNr + 1}",
                  PropertyName = "Title",
                  OldValue = orgItem.Title,
                  NewValue = newItem.Title,
                  TrackNumber = trackNr + 1
                });
            }

            // Remix counts as different only when both sides have one, so a missing remix on
            // either side adds no row.
            if (Differs(newItem, orgItem, "Remix"))
              itemList.Add(new()
              {
                Track = $"Track {trackNr + 1}",
                PropertyName = "Remix",
                OldValue = orgItem.Remix,
                NewValue = newItem.Remix,
                TrackNumber = trackNr + 1
              });

            if (!albumDiffers)
              itemList.Add(new()
              {
                Track = $"Track {trackNr + 1}",
                PropertyName = "Album",
                OldValue = orgItem.Album,
                NewValue = newItem.Album,
                TrackNumber = trackNr + 1
              });
          }

          // The track number advances for every downloaded track, so a skipped out-of-range track
          // still moves the next one on to its own library index.
          trackNr++;
        }

        // Rows are ordered by track number so each track's differences appear together.
        var sortedItems = itemList.OrderBy(s => s.TrackNumber).ToList();
        GridView.ItemsSource = sortedItems;
        GridView.ExpandAllGroups();
        // Either the grid or the no-differences text is shown, never both.
        NoDiffTb.Visibility = sortedItems.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        GridView.Visibility = NoDiffTb.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
      }
      catch (Exception ex)
      {
        // Any failure while building rows is logged and shown in a message box instead of being
        // thrown.
        var message = "Unable to compare results: " + ex.Message;
        ServiceLocator.Instance.Log.Warning(message);
        MessageBox.Show(message);
      }
    }

    /// <summary>
    /// Maps one hyphen character to the ASCII hyphen so values written with either form compare
    /// equal; null stays null.
    /// </summary>
    private static string NormalizeHyphen(string value)
    {
      return value?.Replace('‐', '-');
    }

    /// <summary>
    /// Returns true only when the new value is present and differs ignoring case; a title also
    /// matches when the library title is the new title plus its remix in parentheses, e.g. Song
    /// with remix Club Mix matches Song (Club Mix).
    /// </summary>
    public static bool Differs(TagItem item, TagItem orgItem, string propertyName)
    {
      switch (propertyName)
      {
        case "Artist":
          return item.Artist != null && !item.ArtistString.Equals(NormalizeHyphen(orgItem.Artist), StringComparison.CurrentCultureIgnoreCase);
        case "Title":
          return item.Title != null && item.Title.Equals(NormalizeHyphen(orgItem.Title), StringComparison.CurrentCultureIgnoreCase) == false &&
                 (string.IsNullOrEmpty(item.Remix) || (item.Title + " (" + item.Remix + ")").Equals(orgItem.Title, StringComparison.CurrentCultureIgnoreCase) == false);
        case "Remix":
          return string.IsNullOrEmpty(orgItem.Remix) == false && string.IsNullOrEmpty(item.Remix) == false && item.Remix.Equals(orgItem.Remix, StringComparison.CurrentCultureIgnoreCase) == false;
        case "Album":
          return item.Album != null && !item.Album.Equals(NormalizeHyphen(orgItem.Album), StringComparison.CurrentCultureIgnoreCase);
        default:
          return false;
      }
    }

    /// <summary>
    /// Only these property names are compared cell by cell; Artist is handled separately through
    /// ArtistString.
    /// </summary>
    private static readonly HashSet<string> DownloadedProperties = new()
    {
      "Title", "Remix", "Album", "TitleSortOrder", "Subtitle",
      "AlbumArtist", "ArtistSortOrder", "AlbumSortOrder", "AlbumArtistSortOrder",
      "Media", "Genre", "Label", "Comment", "Language", "Bpm",
      "Composer", "Lyrics", "Lyricist", "Produced", "Isrc",
      "Copyright", "Studio", "AlbumSubtitle", "PartOfSeries", "AlbumVersion", "Grouping",
      "Mood", "Situation", "CatalogNumber",
      "OrgArtist", "OrgTitle", "OrgLyricist", "OrgYear", "ReleaseYear", "RecordingYear",
      "CurrentTrack", "TotalTracks", "CurrentCd", "TotalCds", "Rating", "Popularity", "ReleaseType",
      "InvolvedPeoples", "Mcl", "Custom1", "Custom2", "Custom3", "Custom4", "Custom5", "Custom6", "Custom7", "Custom8", "Custom9", "Custom10"
    };

    /// <summary>
    /// Compares one named property of two tags; names outside the set above report no difference.
    /// </summary>
    public static bool CellDiffers(TagItem item, TagItem orgItem, string propertyName)
    {
      if (propertyName == "Artist")
        propertyName = "ArtistString";
      else if (DownloadedProperties.Contains(propertyName) == false)
        return false;

      var value = item.GetPropValue(propertyName);
      var orgValue = orgItem.GetPropValue(propertyName);

      return ValueDiffers(value, orgValue);
    }

    /// <summary>
    /// Strings and nulls compare exactly, with null treated as empty, so null against an empty
    /// string is no difference; other values use object equality.
    /// </summary>
    private static bool ValueDiffers(object value, object orgValue)
    {
      if ((value is string || value == null) && (orgValue is string || orgValue == null))
        return !string.Equals((string)value ?? string.Empty, (string)orgValue ?? string.Empty, StringComparison.Ordinal);

      return !Equals(value, orgValue);
    }

    /// <summary>
    /// Rows are built on load from the data Init stored before the window opened.
    /// </summary>
    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
      InitOnLoad(_originalTags, _newTags, _rowOffset);
    }
  }
}
