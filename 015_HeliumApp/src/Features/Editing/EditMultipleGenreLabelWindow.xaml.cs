/*
 * A dialog for editing a delimited list of genres or labels with one item per line. On load, the
 * incoming string is split on the global split character, and each non-empty trimmed item is shown
 * on its own line. EditMode chooses the header and helper texts. ResultContent reads the box back,
 * runs each non-empty line through the word capitalizer and joins the results with the split
 * character. Indata and EditMode must be set before the window loads, because the Loaded handler
 * reads them only once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.UserControls;
using System.Text;

namespace Helium.App.Features.Editing;

public partial class EditMultipleGenreLabelWindow : ImBaseWindow
{
    public string? Indata { get; set; }
    public MultipleEditMode EditMode { get; set; }

    public EditMultipleGenreLabelWindow()
    {
        InitializeComponent();
        Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;
    }

    private void EditMultipleGenreLabelWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        var split = new List<string>();
        if (!string.IsNullOrEmpty(Indata))
        {
            split = Indata.Split(HeliumGlobal.Instance.MultipleGenreSplitChar).ToList();
        }

        var sb = new StringBuilder();
        foreach (var item in split)
        {
            var trimmed = item.Trim();
            if (!string.IsNullOrEmpty(trimmed))
            {
                sb.AppendLine(trimmed);
            }
        }

        // AppendLine leaves a trailing newline after the last item, and ResultContent ignores it
        // as an empty line.
        ContentTextbox.Text = sb.ToString();

        // Set Header Title based on EditMode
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
            var sb = new StringBuilder();
            var wordReplacer = ServiceLocator.Instance.WordReplacerCapitalizer;

            var linesToProcess = new List<string>();
            for (var i = 0; i < ContentTextbox.LineCount; i++)
            {
                var line = ContentTextbox.GetLineText(i).Trim();
                if (!string.IsNullOrEmpty(line))
                {
                    linesToProcess.Add(line);
                }
            }

            foreach (var line in linesToProcess)
            {
                var processedText = wordReplacer.Process(line, Abstractions.Types.CapitalizationType.Word);
                if (string.IsNullOrEmpty(processedText.Trim())) continue;
                // Each item gets the split character and then a newline. The steps below strip the
                // newlines and drop the final split character.
                sb.AppendLine(processedText + HeliumGlobal.Instance.MultipleGenreSplitChar);
            }

            var result = sb.ToString().TrimEnd();
            // For example, processed lines "A" and "B" with split char ';' give "A;\r\nB;\r\n".
            // TrimEnd and the CRLF removal leave "A;B;", and the substring then returns "A;B".
            result = result.Replace("\r\n", "").Trim();
            if (!string.IsNullOrEmpty(result))
            {
                result = result.Substring(0, result.Length - 1); // remove the trailing split char
            }

            return result;
        }
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // A true DialogResult signals the caller that ResultContent holds the accepted value.
        DialogResult = true;
        Close();
    }

    private void ExtractButton_OnClick(object sender, RoutedEventArgs e)
    {
        var text = ContentTextbox.Text;
        // Slash, backslash and comma all act as separators here. Empty pieces become blank lines,
        // which ResultContent skips.
        var items = text.Split(['/', '\\', ',']);
        var sb = new StringBuilder();
        foreach (var item in items)
        {
            sb.AppendLine(item.Trim());
        }

        ContentTextbox.Text = sb.ToString();
    }
}
