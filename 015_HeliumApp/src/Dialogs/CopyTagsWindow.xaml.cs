/*
 * Copies tags and pictures from one set of audio files to another, pairing the files by position.
 * The source files are fixed when the window opens and sorted by name. The user adds target files,
 * keeps them unique and moves them so each lines up with its source. Copy transcodes each pair,
 * logs any pair that fails and carries on, then runs a library update and a recache for the
 * targets the library already holds.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// Copy tags between audio files (toolbar, album menu, MainVm.CopyTagsCommand): the shown view's selected files are the
/// sources; the user adds the files that get their tags and orders them so each stands beside its source. Copy puts
/// the tags and pictures of each source on its target (TagTranscoder, as a conversion does); targets in the library
/// are read into it again.
/// </summary>
public partial class CopyTagsWindow : ImBaseWindow
{
    private readonly ObservableCollection<string> _sources;
    private readonly ObservableCollection<string> _targets = new();

    public CopyTagsWindow(IMFileList sources)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        Header = TranslationHelper.GetString("CopyTagsWindow");
        SourceTb.Text = TranslationHelper.GetString("Source");
        TargetTb.Text = TranslationHelper.GetString("Target");
        AddFilesButton.Content = TranslationHelper.GetString("AddFiles");
        MoveUpButton.Content = TranslationHelper.GetString("MoveUp");
        MoveDownButton.Content = TranslationHelper.GetString("Down");
        RemoveButton.Content = TranslationHelper.GetString("Remove");
        CopyButton.Content = TranslationHelper.GetString("CopyTags");
        CloseButton.Content = TranslationHelper.GetString("Close");

        // Sources are sorted ignoring case in the current culture, so "b.flac" comes after
        // "A.mp3".
        _sources = new ObservableCollection<string>(sources.FileList.Select(x => x.Filename).OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase));
        SourceListBox.ItemsSource = _sources;
        TargetListBox.ItemsSource = _targets;
    }

    public static void CopyTags(IMFileList sources)
    {
        // With no files there is nothing to copy, and no window opens.
        if (sources.FileList.Count == 0)
            return;

        new CopyTagsWindow(sources).ShowDialog();
    }

    private void AddFilesButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (!GeneralToolHelpers.OpenFileDialogNewMulti(out var files, ServiceLocator.Instance.SupportedFileExtensions.AudioFileFilterOpenDialog))
            return;

        // Where is checked lazily against _targets as each file is added, so duplicates within the
        // same pick are dropped as well as files already listed.
        foreach (var file in files.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase).Where(x => !_targets.Contains(x)))
            _targets.Add(file);
    }

    private void MoveTarget(int offset)
    {
        var index = TargetListBox.SelectedIndex;
        // Nothing moves when there is no selection (index -1) or when the move would leave the
        // list, for example moving up from index 0.
        if (index < 0 || index + offset < 0 || index + offset >= _targets.Count)
            return;

        _targets.Move(index, index + offset);
        // The moved item stays selected, so repeated clicks keep moving the same file.
        TargetListBox.SelectedIndex = index + offset;
    }

    private void MoveUpButton_OnClick(object sender, RoutedEventArgs e) => MoveTarget(-1);

    private void MoveDownButton_OnClick(object sender, RoutedEventArgs e) => MoveTarget(1);

    private void RemoveButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Targets are unique, so Remove takes out exactly the selected entry.
        if (TargetListBox.SelectedItem is string file)
            _targets.Remove(file);
    }

    /// <summary>The n-th source's tags go to the n-th target; rows without a partner are left.</summary>
    private async void CopyButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Only whole pairs are processed: with 5 sources and 3 targets, the first 3 sources are
        // copied and the last 2 are ignored.
        var count = Math.Min(_sources.Count, _targets.Count);
        if (count == 0)
            return;

        var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        var inLibrary = new System.Collections.Generic.List<string>();
        for (var i = 0; i < count; i++)
        {
            var target = _targets[i];
            try
            {
                // The flag argument is true only when the target's extension is .mp3, matched
                // without regard to case.
                TagTranscoder.TranscodeTags(_sources[i], target,
                    string.Equals(Path.GetExtension(target), ".mp3", StringComparison.OrdinalIgnoreCase), false, false);
                // A detail id above 0 means the target is in the library cache, so it needs to be
                // read again after copying.
                if (trackViewBusiness.GetDetailIdByFilenameFromCache(target) > 0)
                    inLibrary.Add(target);
            }
            catch (Exception ex)
            {
                // A failed pair is logged and the loop goes on to the next pair.
                ServiceLocator.Instance.Log.Error("Could not copy the tags of " + _sources[i] + " to " + target, ex);
            }
        }

        if (inLibrary.Count > 0)
        {
            var updateLibrary = ServiceLocator.Instance.UpdateLibraryBusiness;
            // The update runs only for library targets and is awaited before the recache.
            await updateLibrary.PerformUpdateFiles(inLibrary,
                ServiceLocator.Instance.SupportedFileExtensions.AllAudioFilesFilterList, _ => false);
            await GeneralToolHelpers.RecacheUpdatedFiles(updateLibrary);
        }

        // The dialog reports success even when some pairs failed and were only logged.
        DialogResult = true;
        Close();
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
