/*
 * Edits a list of genres or labels that is stored as a single delimited string. On load, Indata is
 * split on the global multiple-genre split character and each trimmed, non-empty entry is shown on
 * its own line, while EditMode picks the header and help text. ResultContent rebuilds the string
 * from the textbox lines, capitalizing each one word by word and joining them with the same split
 * character. The Extract button breaks text at slashes, backslashes and commas into separate
 * lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Helium.App.UserControls;
using Helium.Models;
using Helium.App.Helpers;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;
using System;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;

// ReSharper disable ArrangeThisQualifier

namespace Helium.App.Dialogs
{
  public partial class EditMultipleGenreLabelWindow : ImBaseWindow
  {
    public EditMultipleGenreLabelWindow()
    {
      InitializeComponent();

      // Set owner
      Owner = (Window)Application.Current.MainWindow;
    }

    public string Indata { get; set; }

    public MultipleEditMode EditMode { get; set; }

    private void EditMultipleGenreLabelWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
      var genreList = new List<string>();
      // A null or empty Indata leaves the list empty, so the textbox starts blank.
      if (!string.IsNullOrEmpty(Indata))
        genreList = Indata.Split(HeliumGlobal.Instance.MultipleGenreSplitChar).ToList();

      StringBuilder sb = new StringBuilder();
      foreach (var genre in genreList)
      {
        var genreTrimmed = genre.Trim();
        if (!string.IsNullOrEmpty(genreTrimmed))
          sb.AppendLine(genreTrimmed);
      }
      ContentTextbox.Text = sb.ToString();

      // Any EditMode other than Genre or Label keeps the header and help text set in XAML.
      if (EditMode == MultipleEditMode.Genre)
      {
        Header = TranslationHelper.GetString("EditMultipleGenresTitle");
        TitleTextBlock.Text = TranslationHelper.GetString("EditMultipleGenresHelper");
      }
      else if (EditMode == MultipleEditMode.Label)
      {
        Header = TranslationHelper.GetString("EditMultipleLabelsTitle");
        TitleTextBlock.Text = TranslationHelper.GetString("EditMultipleLabelsHelper");
      }
    }

    public string ResultContent
    {
      get
      {
        var outString = new StringBuilder();

        var capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;

        var textInList = new List<string>();
        // Each line is trimmed and blank lines are dropped before capitalization.
        for (int i = 0; i < ContentTextbox.LineCount; i++)
        {
          var lineText = ContentTextbox.GetLineText(i).Trim();
          if (!string.IsNullOrEmpty(lineText))
            textInList.Add(lineText);
        }

        foreach (var text in textInList)
        {
          var capitalized = capitalizer.Process(text, CapitalizationType.Word);
          if (!string.IsNullOrEmpty(capitalized.Trim()))
            outString.AppendLine(capitalized + HeliumGlobal.Instance.MultipleGenreSplitChar);
        }

        // For example, with ';' as the split character and lines becoming "Rock" and "Pop", the
        // builder holds "Rock;\r\nPop;\r\n". TrimEnd and the newline removal give "Rock;Pop;", and
        // the Substring drops the trailing ';' to give "Rock;Pop".
        var capitalizedTrimmed = outString.ToString().TrimEnd();
        capitalizedTrimmed = capitalizedTrimmed.Replace("\r\n", "").Trim();
        if (!string.IsNullOrEmpty(capitalizedTrimmed))
          capitalizedTrimmed = capitalizedTrimmed.Substring(0, capitalizedTrimmed.Length - 1);
        return capitalizedTrimmed;
      }
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    /// <summary>
    /// Extracts text from textbox *based* on a list of delimiters
    /// </summary>
    private void ExtractButton_OnClick(object sender, RoutedEventArgs e)
    {
      var text = ContentTextbox.Text;

      var delimiters = new[] { '/', '\\', ',' };
      // For example, "Rock/Pop, Jazz" becomes three lines: Rock, Pop and Jazz. Empty pieces become
      // blank lines, which ResultContent later drops.
      var split = text.Split(delimiters);

      var sb = new StringBuilder();
      foreach (var item in split)
      {
        sb.AppendLine(item.Trim());
      }

      ContentTextbox.Text = sb.ToString();
    }
  }
}
