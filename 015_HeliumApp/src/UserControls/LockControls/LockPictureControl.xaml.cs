/*
 * Shows and edits a list of pictures for an audio file, keeping its state in an EditApicVm that
 * also serves as the DataContext. Callers set GetPluginInput, load pictures with Populate (skipped
 * while locked) and read the edited list back through Frames, which builds new frames from the
 * view model's items. Selection, double-clicks and drag-and-drop of files or HTML-linked images go
 * to the view model, and the drop-down handlers close Telerik drop-down buttons after a click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Helium.App.Classes;
using Helium.App.Features.Editing;
using Helium.App.Helpers;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using Telerik.Windows.Controls;
using Path = System.IO.Path;

namespace Helium.App.UserControls.LockControls;

public partial class LockPictureControl
{
    private Func<PluginAlbumInfo>? _getPluginInput;

    public Func<PluginAlbumInfo>? GetPluginInput
    {
        get => _getPluginInput;
        set
        {
            // The setter also passes the delegate to the view model, so both hold the same source
            // of plugin input.
            _getPluginInput  = value;
            _vm.GetPluginInput = _getPluginInput;
        }
    }

    private readonly EditApicVm _vm = new();

    public LockPictureControl()
    {
        InitializeComponent();

        DataContext    = _vm;
        ThisToggleButton = ToggleButton;
        ListBox.AllowDrop = true;
    }

    public void ClearPictures() => _vm.ClearPictures();

    public void HideLockPanel()
    {
        LockPanel.Visibility = Visibility.Collapsed;
        // Collapsing the panel alone would keep its grid row's space, so the LockPanelRD row
        // height is also set to zero.
        LockPanelRD.Height   = new GridLength(0);
    }

    public string ControlTitle
    {
        get => TextBlock.Text;
        set => TextBlock.Text = value;
    }

    public void Populate(List<ImPictureFrame> frames,
                         AudioFileTypes       fileType,
                         string               sourceFile,
                         string               album,
                         string               artist)
    {
        // While locked, new data is ignored and the current pictures stay shown.
        if (IsLocked)
            return;

        _vm.Populate(frames, fileType, sourceFile, album, artist);

        // Rebinds the list to the view model's Pictures after populating, so it shows the current
        // collection.
        ListBox.ItemsSource = _vm.Pictures;
    }

    private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // IndexOf gives -1 when nothing is selected, so the view model gets SelectedIndex -1 and a
        // null SelectedItem.
        var idx = ListBox.Items.IndexOf(ListBox.SelectedItem);
        _vm.SelectedIndex = idx;
        _vm.SelectedItem  = (EditApicItem?)ListBox.SelectedItem;
    }

    private void ListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // On an empty list a double-click adds a picture, since there is nothing to edit.
        if (_vm.Pictures.Count == 0)
        {
            _vm.AddPictureCommand.Execute(null);
            return;
        }

        _vm.EditPictureCommand.Execute(null);
    }

    /// <summary>
    /// Reports changed unconditionally, so callers always treat this control's data as modified.
    /// </summary>
    public override bool IsDataChanged => true;

    public override void UpdateControlColors(System.Windows.Media.Brush newColor)
    {
        ListBox.Background = newColor;
    }

    public List<ImPictureFrame> Frames
    {
        get
        {
            try
            {
                var returnList = new List<ImPictureFrame>();

                foreach (var item in _vm.Pictures)
                {
                    // The MIME type is looked up from the file extension. Data stays null, so each
                    // frame points to its file on disk through LocalFile.
                    var extension = Path.GetExtension(item.Filename);

                    ImPictureFrame frame = new()
                    {
                        Description = item.Description,
                        PictureType = item.PictureType,
                        MIMEType    = ZalreLia.ImTagHelpers.GetMimeTypeFromExtension(extension),
                        LocalFile   = item.Filename,
                        Data        = null
                    };

                    returnList.Add(frame);
                }

                return returnList;
            }
            catch
            {
                // Any exception while building the frames gives an empty list rather than
                // propagating.
                return [];
            }
        }
    }

    private async void ListBox_Drop(object sender, DragEventArgs e)
    {
        var data = e.Data;
        var fmts = data.GetFormats();

        // HTML data is checked first: its URL is downloaded to a local file, and the picture is
        // added only if the download returns a path.
        if (fmts.Contains("text/html"))
        {
            string? src = GeneralAppHelpers.GetUrlFromDragAndDrop(data);
            if (!string.IsNullOrEmpty(src))
            {
                var localFile = await GeneralAppHelpers.DownloadFileAsync(src);
                if (!string.IsNullOrEmpty(localFile))
                    _vm.AddPictureFromFile(localFile);
            }
            return;
        }

        // Unicode file names are preferred over FileName. Only the first dropped file is added.
        if (fmts.Contains("FileNameW"))
        {
            var files = data.GetData("FileNameW") as string[];
            if (files is { Length: > 0 })
                _vm.AddPictureFromFile(files[0]);
            return;
        }

        if (fmts.Contains("FileName"))
        {
            var files = data.GetData("FileName") as string[];
            if (files is { Length: > 0 })
                _vm.AddPictureFromFile(files[0]);
        }
    }

    private void ListBox_OnDragOver(object sender, DragEventArgs e)
    {
        // Every drag is accepted as a copy whatever its content. Marking it handled stops further
        // handling of the event.
        e.Effects = DragDropEffects.Copy;
        e.Handled = true;
    }

    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // The click may come from a menu item inside a drop-down or from the drop-down button
        // itself. Either way, the owning drop-down is closed.
        var dd = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>()
                 ?? (e.Source as RadDropDownButton);

        if (dd != null)
            dd.IsOpen = false;

        if (e.Source is RadDropDownButton currentDropDown)
            currentDropDown.IsOpen = false;
    }

    private void MenuBase_OnItemClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        var dd = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
        if (dd != null)
            dd.IsOpen = false;
    }
}
