/*
 * Backs the genre and style editor window, keeping the sorted style list, the genres of the
 * selected style and the genres the window reports as selected. Each command that changes data
 * calls GenreViewBusiness through ServiceLocator. It then reloads Styles with Populate and clears
 * Genres. Finally it calls RebindAction or RebindActionGenre so the window can rebind its lists
 * and restore a selection. Selecting a style through SelectedStyle loads that style's genres at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ManageGenreStyles;

public class ManageGenreStylesVm : ViewModelBase
{
    private ObservableCollection<HeliumStyle> _styles;
    private ObservableCollection<HeliumGenre> _genres;
    private HeliumStyle _selectedStyle;
    /// <summary>
    /// Filled by the window from the genre list box on each selection change; the move and rename
    /// commands read it for their can-execute checks.
    /// </summary>
    public List<HeliumGenre> SelectedGenres { get; set; }

    /// <summary>
    /// Receives the style name to reselect after a change, or an empty string when there is none to
    /// pick.
    /// </summary>
    public Action<string> RebindAction { get; set; }

    public Action<string> RebindActionGenre { get; set; }

    public ManageGenreStylesVm()
    {
        NewStyleCommand = new RelayCommand(_ =>
        {
            RadWindow.Prompt(
                TranslationHelper.GetString("EnterNameForStyle"),
                (_, args) =>
                {
                    // Cancelled or closed prompts and blank input do nothing.
                    if (args == null || args.DialogResult != true)
                        return;
                    string newStyle = args.PromptResult;
                    if (string.IsNullOrWhiteSpace(newStyle))
                        return;
                    newStyle = newStyle.Trim();
                    // The duplicate check is an exact, case-sensitive match on the trimmed name,
                    // so "Rock" and "rock" can both exist.
                    HeliumStyle existingStyle = Styles?.FirstOrDefault(x => x.Style.Equals(newStyle));
                    if (existingStyle != null)
                    {
                        System.Windows.MessageBox.Show(TranslationHelper.GetString("StyleExists"));
                        return;
                    }
                    ServiceLocator.Instance.GenreViewBusiness.CreateStyle(newStyle);
                    Populate();
                    // Genres is cleared here. It is filled again when the window reselects the
                    // style via RebindAction, which sets SelectedStyle.
                    Genres = null;
                    RebindAction?.Invoke(newStyle);
                });
        });

        EditStyleCommand = new RelayCommand(_ =>
        {
            RadWindow.Prompt(
                TranslationHelper.GetString("EnterNameForStyle"),
                (_, args) =>
                {
                    if (args == null || args.DialogResult != true)
                        return;
                    string newStyle = args.PromptResult;
                    if (string.IsNullOrWhiteSpace(newStyle))
                        return;
                    newStyle = newStyle.Trim();
                    HeliumStyle existingStyle = Styles?.FirstOrDefault(x => x.Style.Equals(newStyle));
                    if (existingStyle != null)
                    {
                        System.Windows.MessageBox.Show(TranslationHelper.GetString("StyleExists"));
                        return;
                    }
                    // Renames the style picked in the list by its Id. The can-execute check below
                    // keeps this from running with no style or with Id 0.
                    ServiceLocator.Instance.GenreViewBusiness.RenameStyle(newStyle, _selectedStyle.Id);
                    Populate();
                    Genres = null;
                    RebindAction?.Invoke(newStyle);
                });
        }, () => _selectedStyle != null && _selectedStyle.Id != 0);

        RemoveStyleCommand = new RelayCommand(_ =>
        {
            ServiceLocator.Instance.GenreViewBusiness.DeleteStyle(_selectedStyle);
            Populate();
            Genres = null;
            // An empty name makes the window select the first style in the list.
            RebindAction?.Invoke(string.Empty);
        }, () => _selectedStyle != null && _selectedStyle.Id != 0);

        MoveToStyleCommand = new RelayCommand(_ =>
        {
            // Returns -1 when the user cancels. Otherwise the index points into Styles, because
            // the dialog lists the names in Styles order.
            int index = Dialogs.SelectComboItemWindow.SelectComboItem(Styles.Select(x => x.Style),
                TranslationHelper.GetString("SelectGenreStyle"));
            if (index == -1)
                return;
            HeliumStyle selectedStyle = Styles[index];
            // When SelectedGenres is null nothing is moved and no rebind happens.
            var ids = SelectedGenres?.Select(x => x.Id);
            if (ids != null)
            {
                ServiceLocator.Instance.GenreViewBusiness.MoveGenresToStyle(ids.ToList(), selectedStyle.Id);
                Populate();
                Genres = null;
                RebindAction?.Invoke(selectedStyle.Style);
            }
        }, () => SelectedGenres != null && SelectedGenres.Count > 0);

        RenameGenreCommand = new RelayCommand((param) =>
        {
            ExecuteRenameGenre(param);
        },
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
            // The genre list follows the selection, so reading Genres right after this setter
            // gives that style's genres.
            GetGenresForStyle();
        }
    }

    public void Populate()
    {
        // Replaces the whole collection, sorted by name, so anything holding the old instance must
        // be rebound.
        Styles = ServiceLocator.Instance.GenreViewBusiness.GetStyles()
            .OrderBy(x => x.Style)
            .ToObservableCollection();
    }

    private void GetGenresForStyle()
    {
        Genres = ServiceLocator.Instance.GenreViewBusiness.GetGenresForStyle(_selectedStyle)
            .OrderBy(x => x.Genre)
            .ToObservableCollection();
    }

    private async void ExecuteRenameGenre(object param)
    {
        // Relies on the command's can-execute, which ensures exactly one selected genre.
        var selectedGenre = SelectedGenres.First();
        var id = selectedGenre.Id;
        var newName = Dialogs.ScriptInputDialog.InputDialog("Update genre name", selectedGenre.Genre);
        // An empty or cancelled dialog and an unchanged name both leave the data untouched.
        if (string.IsNullOrEmpty(newName))
            return;
        if (newName == selectedGenre.Genre)
            return;

        ServiceLocator.Instance.GenreViewBusiness.RenameGenre(newName, id);

        Populate();
        Genres = null;
        // Clears the style selection, and the window's RebindActionGenre handler then sets the
        // list box index to -1.
        SelectedStyle = null;
        RebindActionGenre?.Invoke(string.Empty);
    }
}
