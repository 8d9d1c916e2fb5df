/*
 * View model for a dialog that edits one filename template and previews the files it would
 * produce. Setting Template subscribes to that template's PropertyChanged, and a change to its
 * Template text makes UpdateFromTemplate recompute each preview item's destination name. The
 * Browse and Add Variable commands splice text into the template string at CaretPos. Save, Cancel
 * and Delete each take the hosting RadWindow as their parameter and close it, setting
 * DialogResult. DeleteTemplate records that Delete, rather than Save, produced the true result.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.App.Features.TagToFilename.Helpers;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename
{
    public sealed class TagToFilenameEditTemplateViewModel : HeliumViewModelBase
    {
        /// <summary>
        /// Insertion index into Template.Template for both splice commands; it must lie between 0
        /// and the text length, or the AsSpan slicing throws and only a warning is logged.
        /// </summary>
        private int _caretPos;
        private bool _useMonoSpace;
        private readonly ITagToString _tagToString;
        private readonly IImLog _log;
        #region Properties
        public int CaretPos
        {
            get => _caretPos;
            set
            {
                _caretPos = value;
                OnPropertyChanged(nameof(CaretPos));
            }
        }
        public bool UseMonoSpace
        {
            get => _useMonoSpace;
            set
            {
                _useMonoSpace = value;
                OnPropertyChanged(nameof(UseMonoSpace));
            }
        }
        /// <summary>
        /// The log comes from the service locator, while the template formatter is injected;
        /// VariableItems is the helper's menu item collection.
        /// </summary>
        public TagToFilenameEditTemplateViewModel(ITagToString tagToString)
        {
            _tagToString = tagToString;
            _log = ServiceLocator.Instance.Log;
            VariableItems = TagToFilenameHelper.MenuItems;
            UseMonoSpace = HeliumGlobal.Instance.UseMonoSpaceFonts;
            BrowseFolderCommand =  new RelayCommand(ExecuteBrowseFolder);
            AddVariableCommand = new RelayCommand(ExecuteAddVariable);
            // VariableItems is an auto-property that raises no notification itself, so the change
            // is announced here.
            OnPropertyChanged(() => VariableItems);
        }
        
        /// <summary>
        /// Set on the first non-null Template assignment so the handler is attached only once; once
        /// it is set, later assignments add no subscription.
        /// </summary>
        private bool _listeningToTemplateOnPropertyChanged;
        private TagToFilenameTemplate? _template;
        public bool DeleteTemplate { get; set; }
        private bool _newTemplate;
        public bool NewTemplate
        {
            get => _newTemplate;
            set
            {
                _newTemplate = value;
                OnPropertyChanged(()=> NewTemplate);
            }
        }

        public TagToFilenameTemplate? Template
        {
            get => _template;
            set
            {
                _template = value;
                OnPropertyChanged(nameof(Template));
                if (Template != null)
                {
                    if (!_listeningToTemplateOnPropertyChanged)
                    {
                        Template.PropertyChanged += TemplateOnPropertyChanged;
                        _listeningToTemplateOnPropertyChanged = true;
                    }
                }
            }
        }
        
        #endregion
        
        #region Commands

        private ICommand? _deleteCommand;
        /// <summary>
        /// Created lazily on first access; asks for confirmation before closing the window passed
        /// as the parameter.
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand((window) =>
        {
            RadWindow.Confirm(new DialogParameters
            {
                Content = $"Are you sure you want to delete this template?",
                Closed = (o, args) =>
                {
                    // DialogResult is a nullable bool: null (dialog dismissed) or false leaves the
                    // template and window untouched.
                    if (args.DialogResult != null)
                    {
                        if ((bool)args.DialogResult)
                        {
                            if (window is RadWindow radWindow)
                            {
                                // Delete closes with DialogResult true just as Save does, so this
                                // flag is what tells the two outcomes apart.
                                DeleteTemplate = true;
                                radWindow.DialogResult = true;
                                radWindow.Close();
                            }
                        }
                    }
                }
            });
        }));

        private ICommand? _saveCommand;
        /// <summary>
        /// Closes the window with true; it can execute only when a template exists and both its
        /// Name and Template text are non-empty.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand((window) =>
        {
            if (window is RadWindow radWindow)
            {
                radWindow.DialogResult = true;
                radWindow.Close();
            }

        }, () =>
        {
            if (Template == null)
            {
                return false;
            }
            return !string.IsNullOrEmpty(Template?.Name) && !string.IsNullOrEmpty(Template?.Template);
        }));
        
        private ICommand? _cancelCommand;
        /// <summary>
        /// Closes with false; a parameter that is not a RadWindow makes this a no-op.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand((window) =>
        {
            if (window is RadWindow radWindow)
            {
                radWindow.DialogResult = false;
                radWindow.Close();
            }

        }));
        
        public RelayCommand BrowseFolderCommand { get; set; }
        public ObservableCollection<MenuItem> VariableItems { get; set; }
        public RelayCommand AddVariableCommand { get; set; }
        public TagToFilenamePreview TagToFilenamePreview { get; set; }
        
        #endregion

        /// <summary>
        /// Needs a non-null Template, which is dereferenced directly; it does nothing when the
        /// template text is empty or there are no preview items.
        /// </summary>
        public void UpdateFromTemplate()
        {
            if (!string.IsNullOrEmpty(Template.Template) && TagToFilenamePreview != null && TagToFilenamePreview.Items != null)
            {
                // Counter handed to each audio file before formatting, so three items get 1, 2 and
                // 3; if formatting an item throws, the counter is not advanced and the next item
                // reuses the number.
                int iterator = 1;
                foreach (var item in TagToFilenamePreview.Items)
                {
                    try
                    {
                        item.AudioFile.Iterator = iterator;
                        item.DestinationFilename = _tagToString.ApplyFilenameTemplate(item.AudioFile, Template.Template, true);
                        iterator++;
                    }
                    catch(Exception e)
                    {
                        _log.Warning($"Error in UpdateFromTemplate: {e.Message}");
                    }
                }
                // Folder handling is recalculated only after every item name is set.
                TagToFilenamePreview.SelectedTemplateHasFolders = SelectedTemplateHasFolders;
                TagToFilenamePreview.CalculateFolderPreview(Template.Template);
            }
        }

        public bool SelectedTemplateHasFolders
        {
            get
            {
                // A backslash marks the template as producing subfolders, e.g. "Artist\Title" is
                // true. Throws if Template or its text is null.
                return Template.Template.Contains('\\');
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (Template != null)
            {
                // Detaches from the template currently held, the one the handler is normally
                // attached to.
                Template.PropertyChanged -= TemplateOnPropertyChanged;
            }
        }

        void TemplateOnPropertyChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a change to the template text triggers a refresh; Name edits do not.
            if (propertyChangedEventArgs.PropertyName == nameof(Template))
            {
                UpdateFromTemplate();
            }
        }

        #region Command actions

        private void ExecuteBrowseFolder(object? param)
        {
            if (Template == null)
            {
                return;
            }
            try
            {
                string selectedFolder = string.Empty;
                // The folder arrives through a callback; a cancelled or empty selection leaves the
                // template unchanged.
                GeneralToolHelpers.SelectFolder(string.Empty, folder => selectedFolder = folder, "");
                if (string.IsNullOrEmpty(selectedFolder))
                {
                    return;
                }

                string currentTemplate = Template.Template;
                // Inserts the folder at the caret: text "ab", CaretPos 1 and folder "X" give
                // "aXb".
                string newTemplate = $"{currentTemplate.AsSpan(0, CaretPos)}{selectedFolder.AsSpan()}{currentTemplate.AsSpan(CaretPos, currentTemplate.Length - CaretPos)}";
                // If this setter raises PropertyChanged for Template, the handler above refreshes
                // the preview.
                Template.Template = newTemplate;
            }
            catch (Exception e)
            {
                _log.Warning($"Error in BrowseFolderCommand: {e.Message}");
            }
        }
        
        /// <summary>
        /// The parameter is the variable text from a menu item; a null parameter or missing
        /// template is ignored.
        /// </summary>
        private void ExecuteAddVariable(object? param)
        {
            if (Template == null || param == null)
            {
                return;
            }
            try
            {
                string currentTemplate = Template.Template;
                // A non-string parameter makes the cast throw, which is caught and logged;
                // otherwise it splices like the folder insert, e.g. "ab" at 2 with "<n>" gives
                // "ab<n>".
                string newTemplate = $"{currentTemplate.AsSpan(0, CaretPos)}{((string)param).AsSpan()}{currentTemplate.AsSpan(CaretPos, currentTemplate.Length - CaretPos)}";
                Template.Template = newTemplate;
            }
            catch (Exception e)
            {
                _log.Warning($"Error in AddVariableCommand: {e.Message}");
            }
        }
        #endregion
    }
}
