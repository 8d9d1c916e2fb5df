using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Features.Editing;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagFormats.ID3v2;

namespace Helium.App.UserControls;

/// <summary>
/// The tag editor's list of comment (COMM) frames, with its lock toggle: a locked list keeps its
/// comments when another file is loaded.
/// </summary>
public partial class LockCommentControl
{
    private readonly EditCommentVm _vm = new();

    public LockCommentControl()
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
    public void Populate(IEnumerable<IId3V2CommFrame> frames)
    {
        if (IsLocked)
        {
            return;
        }

        _vm.Populate(frames ?? []);
    }

    /// <summary>
    /// The comments as COMM frames, rebuilt on each read.
    /// </summary>
    public List<Id3V2COMMFrame> Frames =>
        _vm.Comments.Select(x => new Id3V2COMMFrame("COMM") { Description = x.Description, Content = x.Comment }).ToList();

    public override bool IsDataChanged => true;

    public override void UpdateControlColors(System.Windows.Media.Brush newColor)
    {
        ListBox.Background = newColor;
    }

    protected override void ToggleButton_Checked(object sender, RoutedEventArgs e)
    {
        base.ToggleButton_Checked(sender, e);
        _vm.IsLocked = true;
    }

    protected override void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
        base.ToggleButton_Unchecked(sender, e);
        _vm.IsLocked = false;
    }

    private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _vm.SelectedIndex = ListBox.Items.IndexOf(ListBox.SelectedItem);
        _vm.SelectedItem = (AteCommentItem?)ListBox.SelectedItem;
    }

    /// <summary>
    /// On an empty list a double-click adds a comment; otherwise it edits the selected one.
    /// </summary>
    private void ListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (_vm.Comments.Count == 0)
        {
            _vm.AddCommentCommand.Execute(null);
            return;
        }

        _vm.EditCommentCommand.Execute(null);
    }
}
