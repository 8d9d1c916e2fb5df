/*
 * View models for editing user-defined ID3v2 text frames as description and comment pairs.
 * Populate copies each frame's Description and Content into the observable Comments list. The add
 * and edit commands open an EditTxxxWindow and apply its fields only when the dialog returns true.
 * Edit and delete are enabled only while SelectedItem is set, but they act on the entry at
 * SelectedIndex.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using ZalreLia.TagFormats.ID3v2;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.Features.Editing;

/// <summary>
/// One editable row whose setters raise change notifications so bound cells refresh.
/// </summary>
public class AteTxxxItem : ViewModelBase
{
    private string _comment;
    private string _description;

    public string Description
    {
        get => _description;
        set
        {
            _description = value;
            OnPropertyChanged(() => Description);
        }
    }

    public string Comment
    {
        get => _comment;
        set
        {
            _comment = value;
            OnPropertyChanged(() => Comment);
        }
    }
}

public class EditTxxxVm : ViewModelBase
{
    private AteTxxxItem _selectedItem;

    private ObservableCollection<AteTxxxItem> _comments = new ObservableCollection<AteTxxxItem>();

    public EditTxxxVm()
    {
        AddTxxxCommand = new RelayCommand(AddTxxxExecute);
        EditTxxxCommand = new RelayCommand(EditTxxxExecute, delegate
        {
            return SelectedItem != null;
        });
        DeleteTxxxCommand = new RelayCommand(DeleteTxxxExecute, delegate
        {
            return SelectedItem != null;
        });
    }

    public RelayCommand AddTxxxCommand { get; }

    public RelayCommand EditTxxxCommand { get; }

    public RelayCommand DeleteTxxxCommand { get; }

    public AteTxxxItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(() => SelectedItem);
        }
    }

    /// <summary>
    /// Index that edit and delete act on; it raises no change notification, and delete sets it to
    /// -1 afterwards.
    /// </summary>
    public int SelectedIndex { get; set; } = 0;

    public ObservableCollection<AteTxxxItem> Comments
    {
        get => _comments;
        set
        {
            _comments = value;
            OnPropertyChanged(() => Comments);
        }
    }

    public void Populate(List<Id3V2TXXXWXXXFrame> frames)
    {
        // Clearing first makes repeated calls replace the list rather than append to it, and
        // keeping the same collection instance means no Comments change is raised.
        _comments.Clear();
        foreach (var frame in frames)
        {
            _comments.Add(new AteTxxxItem
            {
                Comment = frame.Content,
                Description = frame.Description,
            });
        }
    }

    private void AddTxxxExecute(object param)
    {
        var etw = new EditTxxxWindow()
        {
            Description =
            {
                Text = string.Empty,
            },
            TextContent =
            {
                Text = string.Empty,
            }
        };
        etw.ShowDialog();
        // DialogResult is null or false when the dialog closes without OK, and GetValueOrDefault
        // treats both as cancel, so nothing is added.
        if (etw.DialogResult.GetValueOrDefault())
        {
            var item = new AteTxxxItem()
            {
                Description = etw.Description.Text,
                Comment = etw.TextContent.Text,
            };
            _comments.Add(item);
            OnPropertyChanged(() => Comments);
        }
    }

    private void EditTxxxExecute(object param)
    {
        // An index outside 0 to Count-1, such as the -1 left by a delete, makes edit do nothing.
        if (SelectedIndex < 0
         || SelectedIndex >= _comments.Count)
        {
            return;
        }
        var item = _comments[SelectedIndex];

        var etw = new EditTxxxWindow()
        {
            Description =
            {
                Text = item.Description,
            },
            TextContent =
            {
                Text = item.Comment
            }
        };
        etw.ShowDialog();
        if (etw.DialogResult.GetValueOrDefault())
        {
            // Updating the existing item in place lets its own property notifications refresh the
            // row.
            item.Description = etw.Description.Text;
            item.Comment = etw.TextContent.Text;
            OnPropertyChanged(() => Comments);
        }
    }

    private void DeleteTxxxExecute(object param)
    {
        _comments.RemoveAt(SelectedIndex);
        SelectedIndex = -1;
    }
}
