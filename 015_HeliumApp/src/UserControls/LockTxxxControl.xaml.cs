using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Features.Editing;
using ZalreLia.TagFormats.ID3v2;

namespace Helium.App.UserControls;

/// <summary>
/// The tag editor's list of user text (TXXX) frames, with its lock toggle: a locked list keeps its
/// frames when another file is loaded.
/// </summary>
public partial class LockTxxxControl
{
    private readonly EditTxxxVm _vm = new();

    public LockTxxxControl()
    {
        InitializeComponent();
        DataContext = _vm;
        ThisToggleButton = ToggleButton;
    }

    public void HideLockPanel()
    {
        LockPanel.Visibility = Visibility.Collapsed;
        LockPanelRD.Height = new GridLength(0);
    }

    public string ControlTitle
    {
        get => TextBlock.Text;
        set => TextBlock.Text = value;
    }

    /// <summary>
    /// Does nothing while the control is locked.
    /// </summary>
    public void Populate(List<Id3V2TXXXWXXXFrame> frames)
    {
        if (IsLocked)
        {
            return;
        }

        _vm.Populate(frames ?? []);
    }

    /// <summary>
    /// The entries as TXXX frames, rebuilt on each read.
    /// </summary>
    public List<Id3V2TXXXWXXXFrame> Frames =>
        _vm.Comments.Select(x => new Id3V2TXXXWXXXFrame("TXXX") { Description = x.Description, Content = x.Comment }).ToList();

    public override bool IsDataChanged => true;

    public override void UpdateControlColors(System.Windows.Media.Brush newColor)
    {
        ListBox.Background = newColor;
    }

    private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _vm.SelectedIndex = ListBox.Items.IndexOf(ListBox.SelectedItem);
        _vm.SelectedItem = (AteTxxxItem)ListBox.SelectedItem;
    }

    /// <summary>
    /// On an empty list a double-click adds an entry; otherwise it edits the selected one.
    /// </summary>
    private void ListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (_vm.Comments.Count == 0)
        {
            _vm.AddTxxxCommand.Execute(null);
            return;
        }

        _vm.EditTxxxCommand.Execute(null);
    }
}
