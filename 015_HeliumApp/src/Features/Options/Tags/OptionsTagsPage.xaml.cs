/*
 * Loads and saves tag-writing options and lets the user edit the Vorbis frame-name lists. Populate
 * copies global flags into check boxes, fills the combo box with the available Vorbis fields'
 * display names, and sets DataContext. OptionsWindowViewModel must be set before Populate and the
 * selection handlers run, because they read its AvailableVorbisFields. Choosing a field looks up,
 * by reflection, a public member of VorbisFrameMapper.FrameConverter named by the item's ListName
 * and shows its list one entry per line. Leaving the text box writes the edited lines back into
 * that member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;
using ZalreLia.Abstractions;
using ZalreLia.Helpers;
using ZalreLia.TagFormats;
using ZalreLia.TagFormats.Vorbis;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Helium.App.Features.Options.Tags;

/// <summary>
/// Interaction logic for OptionsTagsPage.xaml
/// </summary>
public partial class OptionsTagsPage : Page, IOptionsPage
{
    public OptionsTagsPage()
    {
        InitializeComponent();
    }

    public OptionsWindowViewModel OptionsWindowViewModel { get; set; }

    public string SearchContents { get; set; }

    public void Populate()
    {
        var listOfDisplayValues = OptionsWindowViewModel.AvailableVorbisFields.VorbisItems.Select(x => x.DisplayName).ToList();
        ComboBoxVorbisFrames.ItemsSource = listOfDisplayValues;
        // Selecting the first item raises the selection handler, which loads that field's list
        // into the text box.
        ComboBoxVorbisFrames.SelectedIndex = 0;

        SaveInCompatibleId3v2Mode.IsChecked = HeliumGlobal.Instance.SaveInCompatibleID3v2Mode;
        SaveId3v2InUtf8.IsChecked = HeliumGlobal.Instance.SaveId3V2InUtf8;
        SaveAsId3v23.IsChecked = HeliumGlobal.Instance.SaveAsId3v23;
        PadTrackWithZeroCheckbox.IsChecked = HeliumGlobal.Instance.PadTrackNumbersWithZeros;

        // The check box shows the positive choice while the global stores the negative, so the
        // value is inverted here and again in SaveSettings.
        SavePcntToTags.IsChecked = !HeliumGlobal.Instance.DoNotSavePcntToTags;

        UseTpe2Checkbox.IsChecked = HeliumGlobal.Instance.ReadAlbumArtistFromTPE2;
        ConvertTdrcToTyer.IsChecked = HeliumGlobal.Instance.ConvertTdrcToTyer;
        FallbackToRecYear.IsChecked = HeliumGlobal.Instance.FallbackYear;
        // Also inverted: checked means keep the ID3v1 tag, stored as ClearId3v1 being false.
        SaveID3v1Checkbox.IsChecked = !HeliumGlobal.Instance.ClearId3v1;
        UseParenthesisForMultipleArtists.IsChecked = HeliumGlobal.Instance.UseParenthesisInMultipleArtists;
        UseTpe2Checkbox.IsChecked = HeliumGlobal.Instance.ReadAlbumArtistFromTPE2;

        SaveBpmAsIntCheckbox.IsChecked = HeliumGlobal.Instance.SaveBpmAsInt;
        DataContext = OptionsWindowViewModel;
    }

    public void SaveSettings()
    {
        // Writes the frame manager's mappings to the mapper file before the flags are copied back.
        var vorbisFrameManager = ServiceLocator.Instance.Resolve<IVorbisFrameManager>();
        vorbisFrameManager.Save(TalrofenHelpers.VorbisMapperFile);

        // Comparing with true turns an unset (null) check box into false.
        HeliumGlobal.Instance.SaveInCompatibleID3v2Mode = SaveInCompatibleId3v2Mode.IsChecked == true;
        HeliumGlobal.Instance.SaveId3V2InUtf8 = SaveId3v2InUtf8.IsChecked == true;
        HeliumGlobal.Instance.SaveAsId3v23 = SaveAsId3v23.IsChecked == true;
        HeliumGlobal.Instance.PadTrackNumbersWithZeros = PadTrackWithZeroCheckbox.IsChecked == true;

        // Comparing with false makes a null check box count as not unchecked. A null state gives
        // DoNotSavePcntToTags = false, and the same rule gives ClearId3v1 = false below.
        HeliumGlobal.Instance.DoNotSavePcntToTags = SavePcntToTags.IsChecked == false;

        HeliumGlobal.Instance.ReadAlbumArtistFromTPE2 = UseTpe2Checkbox.IsChecked == true;
        HeliumGlobal.Instance.ConvertTdrcToTyer = ConvertTdrcToTyer.IsChecked == true;
        HeliumGlobal.Instance.FallbackYear = FallbackToRecYear.IsChecked == true;
        HeliumGlobal.Instance.ClearId3v1 = SaveID3v1Checkbox.IsChecked == false;
        HeliumGlobal.Instance.UseParenthesisInMultipleArtists = UseParenthesisForMultipleArtists.IsChecked == true;
        HeliumGlobal.Instance.SaveBpmAsInt = SaveBpmAsIntCheckbox.IsChecked == true;
    }

    private void ComboBoxVorbisFrames_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selected = ComboBoxVorbisFrames.SelectedIndex;
        var mapitem = OptionsWindowViewModel.AvailableVorbisFields.VorbisItems[selected];
        // GetMember returns an array, and only its first entry is used. The cast gives null when
        // that member is not a field, such as a property, and then the text box is left unchanged.
        var field = VorbisFrameMapper.FrameConverter.GetType().GetMember(mapitem.ListName).GetValue(0) as FieldInfo;
        if (field != null)
        {
            var list = field.GetValue(VorbisFrameMapper.FrameConverter) as List<string>;
            // Entries are joined with the platform newline, which is the separator the lost-focus
            // handler splits on.
            VorbisFramesContent.Text = string.Join(System.Environment.NewLine, list);
        }
    }

    private void VorbisFramesContent_OnLostFocus(object sender, RoutedEventArgs e)
    {
        var selected = ComboBoxVorbisFrames.SelectedIndex;
        var mapitem = OptionsWindowViewModel.AvailableVorbisFields.VorbisItems[selected];
        var field = VorbisFrameMapper.FrameConverter.GetType().GetMember(mapitem.ListName).GetValue(0) as FieldInfo;
        if (field != null)
        {
            // Splitting drops empty entries, so blank lines disappear. For example, "A", blank,
            // "B" becomes ["A", "B"].
            var strings = VorbisFramesContent.Text.Split([System.Environment.NewLine], StringSplitOptions.RemoveEmptyEntries).ToList();
            // Replaces the field with a new list at once, so FrameConverter changes as soon as
            // focus leaves, without waiting for SaveSettings.
            field.SetValue(VorbisFrameMapper.FrameConverter, strings);
        }
    }
}
