/*
 * Backs the dialog that turns a filename into tag values through a template. It holds the
 * filename, the template and the parse options, and recomputes a preview whenever one of them
 * changes. Changes to Filename or UseFullPath rebuild WorkingString, and changes to Template,
 * Overwrite or UseFullPath rebuild Lines, ActiveResultSet and IsValid, each time through a newly
 * built StringToTag. Populate gives the preview its inputs, since RecalculateResult does nothing
 * while Template or Filename is null. UseFullPath and Overwrite are written back to the shared
 * filename-to-tag settings and saved on each change.
 */
using Helium.App.Features.TagToFilename.Helpers;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.FilenameToTag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;

namespace Helium.App.Features.NewFilenameToTag;


public class FilenameToTagEditorViewModel : ViewModelBase
{
    /// <summary>
    /// RecalculateWorkingString always passes this to StringToTag, while the guess and result paths
    /// pass it only when HeliumGlobal's CapitalizerActive is set.
    /// </summary>
    private readonly IWordReplacerCapitalizer _capitalizer;
    private readonly Helium.FilenameToTag.IFilenameToTagSettingsService _settingsService;

    public FilenameToTagEditorViewModel()
    {
        _capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
        _settingsService = ServiceLocator.Instance.Resolve<Helium.FilenameToTag.IFilenameToTagSettingsService>();
        // Settings is taken from the service once; the two option setters below write each change
        // both to it and to the service's current Settings before saving.
        Settings = _settingsService.Settings;
        // Going through the setters means a stored true value runs them, which saves the settings
        // again; RecalculateResult returns at once here because Template and Filename are still
        // null.
        UseFullPath = Settings.UseFullPath;
        Overwrite = Settings.Overwrite;
        GuessFromFilenameCommand = new RelayCommand(ExecuteGuessFromFilenameCommand);
        VariableItems = new ObservableCollection<MenuItem>(TagToFilenameHelper.MenuItemsFilenameToTag.OrderBy(x => x.Text));
        AddVariableCommand = new RelayCommand(AddVariableExecute);
        ReloadTemplates();
    }

    public RelayCommand AddVariableCommand { get; }

    /// <summary>
    /// Set by the view; AddVariableExecute calls it to learn where the caret sits in the template
    /// text, so it must be assigned before the add-variable command runs.
    /// </summary>
    public Func<int> GetCaretPosition { get; set; }
    public RelayCommand GuessFromFilenameCommand { get; }

    private bool _overwrite;

    public bool Overwrite
    {
        get => _overwrite;
        set
        {
            // The guard keeps a repeated assignment from saving the settings and recomputing the
            // preview again.
            if (_overwrite != value)
            {
                _overwrite = value;
                Settings.Overwrite = value;
                _settingsService.Settings.Overwrite = value;
                _settingsService.SaveSettings();
                OnPropertyChanged(nameof(Overwrite));
                RecalculateResult();
            }
        }
    }

    private bool _useFullPath;

    public bool UseFullPath
    {
        get => _useFullPath;
        set
        {
            if (_useFullPath != value)
            {
                _useFullPath = value;
                Settings.UseFullPath = value;
                _settingsService.Settings.UseFullPath = value;
                _settingsService.SaveSettings();
                OnPropertyChanged(nameof(UseFullPath));
                // The parse mode affects both the normalized filename and the match, so both are
                // rebuilt.
                RecalculateWorkingString();
                RecalculateResult();
            }
        }
    }

    private string _template;

    public string Template
    {
        get => _template;
        set
        {
            if (_template != value)
            {
                _template = value;
                OnPropertyChanged(nameof(Template));
                RecalculateResult();
            }
        }
    }

    private string _filename;
    public string Filename
    {
        get => _filename;
        set
        {
            // Only the working string is rebuilt here; the result preview waits for a Template
            // change, an option change or Populate.
            if (_filename != value)
            {
                _filename = value;
                OnPropertyChanged(nameof(Filename));
                RecalculateWorkingString();
            }
        }
    }

    private string _workingString;
    public string WorkingString
    {
        get => _workingString;
        set
        {
            if (_workingString != value)
            {
                _workingString = value;
                OnPropertyChanged(nameof(WorkingString));
            }
        }
    }

    private bool _useMonoSpace;
    public bool UseMonoSpace
    {
        get => _useMonoSpace;
        set
        {
            if (_useMonoSpace != value)
            {
                _useMonoSpace = value;
                OnPropertyChanged(nameof(UseMonoSpace));
            }
        }
    }

    private bool _isValid;
    public bool IsValid
    {
        get => _isValid;
        set
        {
            if (_isValid != value)
            {
                _isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }
    }

    public ObservableCollection<string> Templates { get; private set; } = [];

    public ObservableCollection<PropertyLine> Lines { get; } = [];

    private bool _templateComboBoxAutocompleteEnabled = true;
    public bool TemplateComboBoxAutocompleteEnabled
    {
        get => _templateComboBoxAutocompleteEnabled;
        set
        {
            // No equality check, so every assignment raises the notification even when the value
            // is unchanged.
            _templateComboBoxAutocompleteEnabled = value;
            OnPropertyChanged(() => TemplateComboBoxAutocompleteEnabled);
        }
    }

    public ResultSet ActiveResultSet { get; set; }

    public ObservableCollection<MenuItem> VariableItems { get; set; }

    /// <summary>
    /// Invoked as the last step of RecalculateResult, once its null check has passed.
    /// </summary>
    public Action UpdateTemplateFromViewModel { get; set; }

    #region Methods
    public void Populate(TagItem item)
    {
        Filename = item.Filename;
        // Template is set after Filename, so its setter already finds a filename and runs a full
        // RecalculateResult.
        Template = item.Template;
        // Passing the item's flag through the setter also stores it in the shared settings and
        // saves them when it differs.
        UseFullPath = item.UseFullPath;
        UseMonoSpace = HeliumGlobal.Instance.UseMonoSpaceFonts;
        // Keep associated item, for reference in editor
        SourceItem = item;

        // Properties are filled in based on source item.
        RecalculateWorkingString();
        // The explicit calls cover the case where the setters found every value unchanged and so
        // recomputed nothing.
        RecalculateResult();
    }

    public void ReloadTemplates()
    {
        // Non-blank lines from the user template file come first; a standard template is added
        // only if not already listed, so one saved in the file keeps its file position. Duplicates
        // within the file itself are kept.
        var newList = new List<string>();
        // Read additional ones
        if (File.Exists(TalrofenHelpers.FileNameToTagFile))
        {
            var list = File.ReadAllLines(TalrofenHelpers.FileNameToTagFile).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            newList.AddRange(list);
        }
        // Add standard ones
        foreach (var template in FilenameToTagTemplates.StandardTemplates)
        {
            if (!newList.Contains(template))
            {
                newList.Add(template);
            }
        }
        // Templates has a private setter with no notification, so the new collection is announced
        // here.
        Templates = new ObservableCollection<string>(newList);
        OnPropertyChanged(nameof(Templates));
    }

    private void ExecuteGuessFromFilenameCommand(object param)
    {
        var source = Filename;
        IWordReplacerCapitalizer? capi = HeliumGlobal.Instance.CapitalizerActive ? _capitalizer : null;
        var template = new StringToTag(_settingsService, capi, UseFullPath ? ParseMode.FullPath : ParseMode.Normal).GetTemplateUsingSystemTemplates(source, true);

        Template = template;
        // Setting Template already recomputes when the guess differs; this call also refreshes the
        // preview when the guess equals the current template.
        RecalculateResult();
    }

    public TagItem SourceItem { get; set; }

    #endregion

    #region Tools/Heping methods

    private Helium.FilenameToTag.StringToTagSettings Settings { get; }

    private void RecalculateWorkingString()
    {
        var workingString = new StringToTag(_settingsService, _capitalizer, UseFullPath ? ParseMode.FullPath : ParseMode.Normal).GetNormalizedFilename(Filename, true);
        WorkingString = workingString;
    }

    private void RecalculateResult()
    {
        // Without both inputs nothing is matched, and the previous Lines, result set and validity
        // stay as they were.
        if (Template == null || Filename == null) { return; }
        IWordReplacerCapitalizer? capi = HeliumGlobal.Instance.CapitalizerActive ? _capitalizer : null;
        var tagConverter = new StringToTag(_settingsService, capi, UseFullPath ? ParseMode.FullPath : ParseMode.Normal);
        var result = tagConverter.GetResultSet(Template, Filename, true, true);
        Lines.Clear();

        // Every public instance property of ResultSet not marked with ReflectionIgnoreAttribute is
        // a candidate row; null and empty values are skipped, so only values the template produced
        // are listed.
        var headers = typeof(ResultSet).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.GetCustomAttributes(typeof(ReflectionIgnoreAttribute), false).Length == 0);

        foreach (var item in headers)
        {
            var value = (item.GetValue(result) ?? string.Empty).ToString();
            if (!string.IsNullOrEmpty(value))
            {
                Lines.Add(new()
                {
                    Name = item.Name,
                    Value = value
                });
            }
        }
        // Example: a template that captures nothing leaves every property empty, and the list
        // shows this single NoMatch row.
        if (Lines.Count == 0)
        {
            Lines.Add(new PropertyLine { Name = "NoMatch", Value = "The template did not match the filename." });
        }

        ActiveResultSet = result;

        // Validity comes from a separate call and is not inferred from the rows above.
        IsValid = tagConverter.CheckTemplateMatch(Template, Filename, true);

        UpdateTemplateFromViewModel?.Invoke();
    }

    private void AddVariableExecute(object param)
    {
        // Example: Template "AB", caret at 1 and param "%title%" give "A%title%B"; Template's
        // setter then recomputes the preview while autocomplete is off.
        TemplateComboBoxAutocompleteEnabled = false;
        var index = GetCaretPosition.Invoke();
        if (index > 0)
        {
            var start = Template.Substring(0, index);
            var end = Template.Substring(index);
            Template = start + (string)param + end;
        }
        else
        {
            Template += (string)param;
        }
        TemplateComboBoxAutocompleteEnabled = true;
    }

    #endregion
}
