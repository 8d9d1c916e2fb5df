/*
 * Keeps an editable, observable list of description and comment pairs behind a comments editor.
 * Populate refills the list from frames, and three commands add, edit or delete entries through an
 * EditTxxxWindow dialog, which changes the list only when it returns a true DialogResult. IsLocked
 * disables every command, and edit and delete also need a SelectedItem. The edit and delete bodies
 * work by SelectedIndex, so the view must keep both in step.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ZalreLia.Abstractions.Interfaces;
using Helium.App.Infrastructure.Commands;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Editing;

public class EditCommentVm : ViewModelBase
{
    private bool _isLocked;
    private AteCommentItem? _selectedItem;

    public EditCommentVm()
    {
        // Add only needs the editor to be unlocked; edit and delete also require a selected row.
        this.AddCommentCommand = new RelayCommand(this.AddCommentExecute, () => !this.IsLocked);
        this.EditCommentCommand = new RelayCommand(this.EditCommentExecute, () => !this.IsLocked && this.SelectedItem != null);
        this.DeleteCommentCommand = new RelayCommand(this.DeleteCommentExecute, () => !this.IsLocked && this.SelectedItem != null);
    }

    public RelayCommand AddCommentCommand { get; }
    public RelayCommand EditCommentCommand { get; }
    public RelayCommand DeleteCommentCommand { get; }

    private System.Collections.ObjectModel.ObservableCollection<AteCommentItem> _comments = new System.Collections.ObjectModel.ObservableCollection<AteCommentItem>();
    public AteCommentItem? SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(() => this.SelectedItem);
        }
    }
    public int SelectedIndex { get; set; }

    public bool IsLocked
    {
        get => _isLocked;
        set
        {
            _isLocked = value;
            OnPropertyChanged(() => this.IsLocked);
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<AteCommentItem> Comments
    {
        get => _comments;
        set
        {
            _comments = value;
            OnPropertyChanged(() => this.Comments);
        }
    }

    public void Populate(IEnumerable<IId3V2CommFrame> frames)
    {
        // Clears and refills the existing collection instead of replacing it, so bindings to
        // Comments keep the same instance, and an empty sequence leaves the list empty. Each
        // frame's Content becomes Comment, and its Description is copied as is.
        _comments.Clear();
        foreach (var item in frames)
        {
            _comments.Add(new AteCommentItem
            {
                Comment = item.Content,
                Description = item.Description
            });                
        }
    }

    private void AddCommentExecute(object? param)
    {
        var window = new EditTxxxWindow
        {   
            Description =
            {
                Text = string.Empty
            },
            TextContent = 
            {
                Text = string.Empty
            }
        };
        window.ShowDialog();
        // A cancelled or closed dialog, with DialogResult false or null, adds nothing.
        if (window.DialogResult != true) return;
        var comment = new AteCommentItem()
        {
            Description = window.Description.Text,
            Comment = window.TextContent.Text
        };
        _comments.Add(comment);
        OnPropertyChanged(() => this.Comments);
    }

    private void EditCommentExecute(object? param)
    {
        // Uses SelectedIndex, not SelectedItem; an index of -1, or one past the end such as 3 in a
        // list of 3, makes the edit a no-op.
        if (this.SelectedIndex < 0 || this.SelectedIndex >= _comments.Count) return;
        var curItem = _comments[SelectedIndex];
        var window = new EditTxxxWindow
        {
            Description =
            {
                Text = curItem.Description
            },
            TextContent =
            {
                Text = curItem.Comment
            }
        };
        window.ShowDialog();
        if (window.DialogResult != true) return;
        // The existing item is changed in place, so its position in the list stays the same.
        curItem.Description = window.Description.Text;
        curItem.Comment = window.TextContent.Text;
        OnPropertyChanged(() => this.Comments);
    }

    private void DeleteCommentExecute(object? param)
    {
        // Relies on SelectedIndex pointing inside the list; afterwards the index is reset to -1,
        // so a later edit finds no selection and returns early.
        this._comments.RemoveAt(this.SelectedIndex);
        this.SelectedIndex = -1;
    }
}
