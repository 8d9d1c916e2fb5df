/*
 * Drives a window that manages styles and the genres assigned to them, passing each create,
 * rename, delete and move to GenreViewBusiness. After each change, the style commands and prompt
 * callbacks call Populate to reload the sorted styles and clear Genres. They then invoke
 * RebindAction so the owning view can reassign its item sources and reselect a style, while a
 * genre rename invokes RebindActionGenre instead. Setting SelectedStyle reloads that style's
 * genres. The view pushes in SelectedGenres, which gates the move and rename commands.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Dialogs;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ManageGenreStyles;

public class ManageGenreStylesVm : ViewModelBase
{
    private ObservableCollection<HeliumStyle> _styles;
    private ObservableCollection<HeliumGenre> _genres;
    private HeliumStyle _selectedStyle;
    /// <summary>
    /// The view replaces this list on each genre selection change, and it stays null until the
    /// first one.
    /// </summary>
    public List<HeliumGenre> SelectedGenres { get; set; }
    public Action<string> RebindAction { get; set; }
    public Action<string> RebindActionGenre { get; set; }

    public ManageGenreStylesVm()
    {
        NewStyleCommand = new RelayCommand(_ =>
        {
            // The name is handled later in OnNewStylePromptClosed when the prompt closes.
            RadWindow.Prompt(TranslationHelper.GetString("EnterNameForStyle"), OnNewStylePromptClosed);
        });

        // Edit and remove are only enabled for a selected style whose Id is not 0.
        EditStyleCommand = new RelayCommand(_ =>
        {
            RadWindow.Prompt(TranslationHelper.GetString("EnterNameForStyle"), OnEditStylePromptClosed);
        }, () => _selectedStyle != null && _selectedStyle.Id != 0);
        
        RemoveStyleCommand = new RelayCommand(_ =>
        {
            ServiceLocator.Instance.GenreViewBusiness.DeleteStyle(_selectedStyle);
            Populate();
            // Genres is cleared because the deleted style may have been selected, and the empty
            // argument makes the view select the first style.
            Genres = null;
            RebindAction?.Invoke(string.Empty);
        }, () => _selectedStyle != null && _selectedStyle.Id != 0);

        MoveToStyleCommand = new RelayCommand(_ =>
        {
            // The names are projected from Styles in order, so the returned index maps straight
            // back into Styles, and -1 means nothing was chosen.
            var index = SelectComboItemWindow.SelectComboItem(Styles.Select(x => x.Style), TranslationHelper.GetString("SelectGenreStyle"));
            if (index != -1)
            {
                var style = Styles[index];
                var ids = SelectedGenres?.Select(x => x.Id);
                if (ids != null)
                {
                    ServiceLocator.Instance.GenreViewBusiness.MoveGenresToStyle(ids.ToList(), style.Id);
                    Populate();
                    Genres = null;
                    // Passing the target style's name makes the view reselect it and show the
                    // moved genres.
                    RebindAction?.Invoke(style.Style);
                }
            }
        }, () => SelectedGenres != null && SelectedGenres.Count > 0);

        // Rename is only enabled when exactly one genre is selected.
        RenameGenreCommand = new RelayCommand(ExecuteRenameGenre,
            () => SelectedGenres != null && SelectedGenres.Count == 1);
    }

    public RelayCommand NewStyleCommand { get; }
    public RelayCommand EditStyleCommand { get; }
    public RelayCommand RemoveStyleCommand { get; }
    public RelayCommand MoveToStyleCommand { get; }
    public RelayCommand RenameGenreCommand { get; }

    public ObservableCollection<HeliumStyle> Styles
    {
        get => _styles;
        set
        {
            _styles = value;
            OnPropertyChanged(() => Styles);
        }
    }

    public ObservableCollection<HeliumGenre> Genres
    {
        get => _genres;
        set
        {
            _genres = value;
            OnPropertyChanged(() => Genres);
        }
    }

    public HeliumStyle SelectedStyle
    {
        get => _selectedStyle;
        set
        {
            _selectedStyle = value;
            OnPropertyChanged(() => SelectedStyle);
            GetGenresForStyle();
        }
    }

    public void Populate()
    {
        // Replaces the collection instance rather than editing it, which is why the view reassigns
        // ItemsSource after each rebind.
        Styles = ServiceLocator.Instance.GenreViewBusiness.GetStyles().OrderBy(x => x.Style).ToObservableCollection();
    }

    private void GetGenresForStyle()
    {
        Genres = ServiceLocator.Instance.GenreViewBusiness.GetGenresForStyle(_selectedStyle).OrderBy(x => x.Genre).ToObservableCollection();
    }

    private async void ExecuteRenameGenre(object param)
    {
        // The can-execute rule guarantees exactly one selected genre here. The dialog opens with
        // its current name filled in, and empty or unchanged input leaves everything as it was.
        var item = SelectedGenres.First();
        var oldGenreId = item.Id;
        
        var newName = ScriptInputDialog.InputDialog("Update genre name", item.Genre);

        if (string.IsNullOrEmpty(newName))
        {
            return;
        }
        if (newName == item.Genre) return;

        ServiceLocator.Instance.GenreViewBusiness.RenameGenre(newName, oldGenreId);

        Populate();
        // Clears both the genre list and the style selection, and RebindActionGenre then leaves
        // the styles list with nothing selected.
        Genres = null!;
        SelectedStyle = null;
        RebindActionGenre?.Invoke(string.Empty);
    }

    private void OnNewStylePromptClosed(object sender, WindowClosedEventArgs args)
    {
        // A null args or any result other than a confirmed close is treated as a cancel.
        if (args == null || args.DialogResult != true)
        {
            return;
        }
        var newStyle = args.PromptResult;
        
        if (string.IsNullOrWhiteSpace(newStyle))
        {
            return;
        }

        // The name is trimmed before the duplicate check, and string.Equals compares
        // case-sensitively, so "Rock" and "rock" can both exist.
        newStyle = newStyle.Trim();

        // If Styles is null, the check yields null and the style is created.
        if (Styles?.FirstOrDefault(x => x.Style.Equals(newStyle)) != null)
        {
            System.Windows.MessageBox.Show(TranslationHelper.GetString("StyleExists"));
            return;
        }

        ServiceLocator.Instance.GenreViewBusiness.CreateStyle(newStyle);
        Populate();
        Genres = null;
        // Passing the new name makes the view select the new style.
        RebindAction?.Invoke(newStyle);
    }

    private void OnEditStylePromptClosed(object sender, WindowClosedEventArgs args)
    {
        if (args == null || args.DialogResult != true)
        {
            return;
        }
        var newStyle = args.PromptResult;
        
        if (string.IsNullOrWhiteSpace(newStyle))
        {
            return;
        }

        newStyle = newStyle.Trim();

        // The check includes the style being edited, so renaming a style to its current name shows
        // StyleExists.
        if (Styles?.FirstOrDefault(x => x.Style.Equals(newStyle)) != null)
        {
            System.Windows.MessageBox.Show(TranslationHelper.GetString("StyleExists"));
            return;
        }

        // The Id is read when the prompt closes, so it uses whichever style is selected at that
        // moment.
        ServiceLocator.Instance.GenreViewBusiness.RenameStyle(newStyle, _selectedStyle.Id);
        Populate();
        Genres = null;
        RebindAction?.Invoke(newStyle);
    }
}
