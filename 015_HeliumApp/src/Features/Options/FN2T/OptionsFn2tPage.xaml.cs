/*
 * Edits the filename-to-tag settings. The page has a type combo box whose index picks one list.
 * Seven of the lists are edited as newline-separated text in a text box. The replace list at index
 * 4 is edited as rows in a grid. OptionsFn2tViewModel loads the settings object once and keeps the
 * selected index. Before each switch of list, it writes the text of the old list back into that
 * object. SaveSettings flushes the open list, copies the flags and grid rows, and then asks the
 * settings service to save.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.FilenameToTag;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Features.Options.FN2T;

public partial class OptionsFn2tPage : IOptionsPage
{
    private readonly OptionsFn2tViewModel _viewModel = new();

    public OptionsFn2tPage()
    {
        InitializeComponent();
        DataContext = _viewModel;
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        TypeCombobox.ItemsSource = _viewModel.ContentItemTypes;
        // Index 0 selects the first entry of ContentItemTypes, the remove list.
        TypeCombobox.SelectedIndex = 0;
    }

    public void SaveSettings()
    {
        _viewModel.SaveSettings();
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        HandleUi();
        // HandleUi runs first so the right editor is visible. ChangeSelection then saves the text
        // of the previously selected list before it loads the text for the new index.
        _viewModel.ChangeSelection(TypeCombobox.SelectedIndex);
    }

    private void HandleUi()
    {
        // Index 4 is the ReplaceList entry in ContentItemTypes. It is edited row by row in the
        // grid, so the text box is hidden for it and shown for every other index.
        TbContent.Visibility = TypeCombobox.SelectedIndex == 4 ? Visibility.Collapsed : Visibility.Visible;
        GridView.Visibility = TypeCombobox.SelectedIndex == 4 ? Visibility.Visible : Visibility.Collapsed;
        // The add and delete toolbar follows the grid, so it only appears for the replace list.
        BottomToolbar.Visibility = GridView.Visibility;
    }

    private void GridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
    {
        // Only the Original column is lower-cased before storing. The record is replaced with a
        // 'with' copy, and the new copy is put back into ReplaceItems.
        if(GridView.CurrentColumn.UniqueName == "Original")
        {
            var value = (string)e.NewData;
            // If SelectedItem is not found, index is -1; then only SelectedItem takes the new copy
            // and the collection keeps the old row.
            var index = _viewModel.ReplaceItems.IndexOf(_viewModel.SelectedItem);
            var updated = _viewModel.SelectedItem with { OriginalString = value.ToLowerInvariant() };
            if (index >= 0) _viewModel.ReplaceItems[index] = updated;
            _viewModel.SelectedItem = updated;
            // Marking the event handled stops other handlers from processing this edit after the
            // row has been replaced.
            e.Handled = true;
        }
    }

    private void GridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        // This is null when no row is selected, which makes CanDelete false and disables
        // DeleteCommand.
        _viewModel.SelectedItem = (ReplacementItem)GridView.SelectedItem;
    }
}

public class OptionsFn2tViewModel : ViewModelBase
{
    private readonly StringToTagSettings _settings;
    /// <summary>
    /// -1 means no list has been loaded into Contents yet. At -1, SaveCurrentContents writes
    /// nothing, so the first ChangeSelection cannot overwrite a list with empty text.
    /// </summary>
    private int _selectedIndex = -1;

    public RelayCommand AddCommand { get; }
    public RelayCommand DeleteCommand { get; }
    /// <summary>
    /// The order of these entries must match the index cases in SaveCurrentContents and
    /// ChangeSelection, and the index 4 check in HandleUi.
    /// </summary>
    public ObservableCollection<string> ContentItemTypes = new()
    {
        TranslationHelper.GetString("RemoveList"),
        TranslationHelper.GetString("RemoveStartList"),
        TranslationHelper.GetString("RemoveEndList"),
        TranslationHelper.GetString("PreserveList"),
        TranslationHelper.GetString("ReplaceList"),
        TranslationHelper.GetString("PostRemoveStartList"),
        TranslationHelper.GetString("PostRemoveWordList"),
        TranslationHelper.GetString("PostRemoveEndList")
    };

    private ObservableCollection<ReplacementItem> _replaceItems = new();

    public ObservableCollection<ReplacementItem> ReplaceItems
    {
        get => _replaceItems;
        set
        {
            _replaceItems = value;
            OnPropertyChanged(() => ReplaceItems);
        }
    }

    private bool _useFullPath;

    public bool UseFullPath
    {
        get => _useFullPath;
        set
        {
            _useFullPath = value;
            OnPropertyChanged(() => UseFullPath);
        }
    }

    private bool _overwrite;

    public bool Overwrite
    {
        get => _overwrite;
        set
        {
            _overwrite = value;
            OnPropertyChanged(() => Overwrite);
        }
    }

    private bool _greedyMode;

    public bool GreedyMode
    {
        get => _greedyMode;
        set
        {
            _greedyMode = value;
            OnPropertyChanged(() => GreedyMode);
        }
    }

    private string _contents;

    public string Contents
    {
        get => _contents;
        set
        {
            _contents = value;
            OnPropertyChanged(() => Contents);
        }
    }

    public ReplacementItem SelectedItem { get; set; }

    private bool CanDelete => SelectedItem != null;

    public OptionsFn2tViewModel()
    {
        var settings = ServiceLocator.Instance.Resolve<IFilenameToTagSettingsService>();
        // LoadSettings runs before Settings is read. Later, SaveSettings writes into this same
        // object and then calls SaveSettings on a newly resolved service.
        settings.LoadSettings();
        _settings = settings.Settings;

        UseFullPath = _settings.UseFullPath;
        Overwrite = _settings.Overwrite;
        GreedyMode = _settings.GreedyMode;

        var replaceItems = new ObservableCollection<ReplacementItem>();
        // Each stored entry becomes a new ReplacementItem. Grid edits therefore stay in
        // ReplaceItems until SaveSettings assigns them to ReplaceList.
        var rl = _settings.ReplaceList
            .Select(x => new ReplacementItem(x.OriginalString, x.ReplacementString));

        foreach (var i in rl) replaceItems.Add(i);

        ReplaceItems = replaceItems;

        AddCommand = new RelayCommand(ExecuteAdd);
        DeleteCommand = new RelayCommand(ExecuteDelete, () => CanDelete);
    }

    public void SaveSettings()
    {
        // The text of the list that is still open has not been written back yet, so it is flushed
        // before the service saves.
        SaveCurrentContents();

        _settings.UseFullPath = UseFullPath;
        _settings.Overwrite = Overwrite;
        _settings.GreedyMode = GreedyMode;
        _settings.ReplaceList = ReplaceItems.ToList();

        var settingsService = ServiceLocator.Instance.Resolve<IFilenameToTagSettingsService>();
        settingsService.SaveSettings();
    }

    private void SaveCurrentContents()
    {
        if (_selectedIndex >= 0)
        {
            // Index 4 has no case because the replace list is held in ReplaceItems, not in the
            // text box.
            switch (_selectedIndex)
            {
                case 0:
                    // Splitting "a⏎b⏎" on Environment.NewLine gives three entries: a, b and an
                    // empty string. StringSplitOptions.None keeps the empty entries.
                    _settings.RemoveList =
                        _contents.Split([Environment.NewLine], StringSplitOptions.None).ToList();
                    break;
                case 1:
                    _settings.RemoveStartList =
                        _contents.Split([Environment.NewLine], StringSplitOptions.None).ToList();
                    break;
                case 2:
                    _settings.RemoveEndList =
                        _contents.Split([Environment.NewLine], StringSplitOptions.None).ToList();
                    break;
                case 3:
                    _settings.PreserveList =
                        _contents.Split([Environment.NewLine], StringSplitOptions.None).ToList();
                    break;
                case 5:
                    _settings.PostRemoveStartList =
                        _contents.Split([Environment.NewLine], StringSplitOptions.None).ToList();
                    break;
                case 6:
                    _settings.PostRemoveWordList =
                        _contents.Split([Environment.NewLine], StringSplitOptions.None).ToList();
                    break;
                case 7:
                    _settings.PostRemoveEndList =
                        _contents.Split([Environment.NewLine], StringSplitOptions.None).ToList();
                    break;
            }
        }
    }

    public void ChangeSelection(int index)
    {
        SaveCurrentContents();
        _selectedIndex = index;

        // Each list is joined with Environment.NewLine, the same separator SaveCurrentContents
        // splits on, so a round trip keeps the entries. For index 4 and any unknown index,
        // Contents keeps its current text.
        Contents = _selectedIndex switch
        {
            0 => string.Join(Environment.NewLine, _settings.RemoveList),
            1 => string.Join(Environment.NewLine, _settings.RemoveStartList),
            2 => string.Join(Environment.NewLine, _settings.RemoveEndList),
            3 => string.Join(Environment.NewLine, _settings.PreserveList),
            5 => string.Join(Environment.NewLine, _settings.PostRemoveStartList),
            6 => string.Join(Environment.NewLine, _settings.PostRemoveWordList),
            7 => string.Join(Environment.NewLine, _settings.PostRemoveEndList),
            _ => _contents
        };
    }

    private void ExecuteAdd(object param)
    {
        // New rows start with "-" as both the original and the replacement string, and are then
        // edited in the grid.
        _replaceItems.Add(new ReplacementItem("-", "-"));
    }

    private void ExecuteDelete(object param)
    {
        // If SelectedItem is not in the collection, nothing is removed.
        _replaceItems.Remove(SelectedItem);
    }
}
