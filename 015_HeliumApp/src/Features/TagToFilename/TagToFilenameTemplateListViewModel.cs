/*
 * Drives the template list dialog. OnLoaded reads each file's tags into the shared preview and
 * lists the template names; every change of SelectedIndex then recomputes the preview destinations
 * through a short-lived template editor. New and Edit open the editor dialog and keep or roll back
 * the template, Delete removes it, and each of these writes the settings. Rename hands a copy of
 * the preview items to the unit of work with File.Move or File.Copy, publishes FilesRenamedEvent,
 * passes any new files to the library add, and closes the window. Items and the settings'
 * Templates list are kept in the same order, so one index addresses both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.App.Features.TagToFilename.Interfaces;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename
{
    /// <summary>
    /// Backs the rename-files-from-tags window: the saved templates (new, edit, delete), the preview of where the
    /// selected template puts the files, and the rename itself (TagToFilenameUnitOfWork), whose progress it shows.
    /// </summary>
    public class TagToFilenameTemplateListViewModel : HeliumViewModelBase, IViewModelEventAware, ITagToFilenameViewModel, ITagToFilenameStatus
    {
        private readonly TagToFilenameUnitOfWork _unitOfWork;
        private readonly ITagToString _tagToString;
        private readonly ITagToFilenameSettingsProvider _settingsProvider;
        /// <summary>
        /// Template names in the same order as the settings' Templates; DeleteCommand and
        /// SelectedIndex rely on that alignment.
        /// </summary>
        private ObservableCollection<string> _items;
        /// <summary>
        /// True while ExecuteRename runs; it disables RenameCommand and is checked again inside
        /// ExecuteRename.
        /// </summary>
        private bool _isExecuting;
        private string _currentStatus;

        public TagToFilenameTemplateListViewModel(TagToFilenameUnitOfWork unitOfWork, ITagToString tagToString,
            ITagToFilenameSettingsProvider settingsProvider)
        {
            _unitOfWork = unitOfWork;
            _tagToString = tagToString;
            _settingsProvider = settingsProvider;
            // A new template starts empty and outside the settings list; EditTemplate appends it
            // only if the dialog is accepted.
            NewCommand = new RelayCommand(_ => EditTemplate(new TagToFilenameTemplate { Name = string.Empty, Template = string.Empty }));
            EditCommand = new RelayCommand(_ => EditTemplate(SelectedTemplate), () => SelectedTemplate != null);
            // Rename needs a selected template and no rename already running.
            RenameCommand = new RelayCommand(ExecuteRename, () => SelectedTemplate != null && !IsExecuting);
        }

        /// <summary>
        /// The names of the saved templates.
        /// </summary>
        public ObservableCollection<string> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(() => Items); }
        }

        private int _selectedIndex;

        /// <summary>
        /// The chosen template; the preview follows it.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged(() => SelectedIndex);
                // SelectedTemplate is derived from the index, so its change is raised as well.
                OnPropertyChanged(() => SelectedTemplate);
                // Runs on every index change, including the -1 set when there are no templates;
                // UpdatePreview then returns without touching the preview.
                UpdatePreview();
            }
        }

        /// <summary>
        /// The files to rename: the selection the rename command was given.
        /// </summary>
        public IMFileList Files { get; set; } = new IMFileList();

        /// <summary>
        /// Where the selected template puts each file (TagToFilenamePreviewControl); a destination can be changed
        /// there (F2) before the rename.
        /// </summary>
        public TagToFilenamePreview Preview { get; } = new TagToFilenamePreview { Items = new ObservableCollection<TagToFilenameItem>() };

        /// <summary>
        /// Null for -1 or any index past the end, e.g. index 2 with two templates; that null
        /// disables Edit and Rename.
        /// </summary>
        public TagToFilenameTemplate SelectedTemplate =>
            SelectedIndex >= 0 && SelectedIndex < _settingsProvider.Settings.Templates.Count ? _settingsProvider.Settings.Templates[SelectedIndex] : null;

        public bool IsExecuting
        {
            get => _isExecuting;
            private set { _isExecuting = value; OnPropertyChanged(() => IsExecuting); }
        }

        public string CurrentStatus
        {
            get => _currentStatus;
            private set { _currentStatus = value; OnPropertyChanged(() => CurrentStatus); }
        }

        /// <summary>
        /// Every value of the enum, for the mode picker.
        /// </summary>
        public IEnumerable<RenameMode> RenameModes => Enum.GetValues<RenameMode>();

        /// <summary>
        /// Move (rename) or copy the files; kept with the templates.
        /// </summary>
        public RenameMode RenameMode
        {
            get => _settingsProvider.Settings.RenameMode;
            set
            {
                _settingsProvider.Settings.RenameMode = value;
                // Each mode change is written to the settings file at once.
                _settingsProvider.Save();
                OnPropertyChanged(() => RenameMode);
                OnPropertyChanged(() => RenameModeString);
            }
        }

        /// <summary>
        /// Any mode other than RenameAndCopy reads as move, matching ExecuteRename, which uses
        /// File.Copy only for RenameAndCopy.
        /// </summary>
        public string RenameModeString => RenameMode == RenameMode.RenameAndCopy ? "Rename and copy" : "Rename and move";

        public ICommand NewCommand { get; }

        public ICommand EditCommand { get; }

        public ICommand RenameCommand { get; }

        private ICommand _deleteCommand;

        public ICommand DeleteCommand
        {
            get
            {
                // Created on first access and then reused.
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param =>
                {
                    // Bounds are checked against Items, and because Items mirrors the settings'
                    // Templates, the same index removes the matching entry from both.
                    if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                    {
                        _settingsProvider.Settings.Templates.RemoveAt(SelectedIndex);
                        _settingsProvider.Save();
                        Items.RemoveAt(SelectedIndex);
                    }
                }));
            }
        }

        private ICommand _saveCommand;

        public ICommand SaveCommand
        {
            get
            {
                // Expects the RadWindow as the command parameter; any other value is ignored.
                // DialogResult is set before Close so the dialog ends as accepted.
                return _saveCommand ?? (_saveCommand = new RelayCommand(window =>
                {
                    var w = window as RadWindow;
                    if (w != null)
                    {
                        w.DialogResult = true;
                        w.Close();
                    }
                }));
            }
        }

        /// <summary>
        /// The saved templates and the files (with their tags) are read; the first template is chosen.
        /// </summary>
        public void OnLoaded()
        {
            // Files must be set before this runs; each file adds one preview item whose
            // destination starts out equal to its source.
            foreach (var file in Files.FileList)
            {
                // Uses the cached library track when the file has a positive database id; an id of
                // 0 or a cache miss falls back to reading the tags from the file itself.
                var track = file.DatabaseId > 0 ? ServiceLocator.Instance.TracksCache.GetById(file.DatabaseId) : null;
                if (track == null)
                {
                    var audioFile = AudioFileFactory.GetInstance(false);
                    audioFile.LoadFile(file.Filename, false);
                    track = audioFile.ToHeliumTrack(false);
                }

                Preview.Items.Add(new TagToFilenameItem
                {
                    AudioFile = track, DatabaseId = file.DatabaseId, SourceFilename = file.Filename, DestinationFilename = file.Filename
                });
            }

            // The names are filled in after the preview items exist, so that setting SelectedIndex
            // computes destinations for all of them; 0 picks the first template, -1 means none.
            Items = new ObservableCollection<string>(_settingsProvider.Settings.Templates.Select(x => x.Name));
            SelectedIndex = Items.Count > 0 ? 0 : -1;
        }

        public void ReportProgress(int? current = null, int? total = null, bool? indefinite = null, string currentStatus = "")
        {
            // Only the status text is shown; current, total and indefinite are ignored. It is
            // marshalled to the UI thread so the rename can report from a background thread.
            if (!string.IsNullOrEmpty(currentStatus))
            {
                GeneralAppHelpers.InvokeOnUiThread(() => CurrentStatus = currentStatus);
            }
        }

        /// <summary>
        /// The destinations of the selected template, as its editor works them out.
        /// </summary>
        private void UpdatePreview()
        {
            // Without template text there is nothing to compute, and the preview keeps its present
            // destinations.
            if (SelectedTemplate == null || string.IsNullOrEmpty(SelectedTemplate.Template))
            {
                return;
            }

            // The editor writes destinations into the shared Preview and is disposed right after,
            // so it serves only for this computation.
            using var editor = new TagToFilenameEditTemplateViewModel(_tagToString) { TagToFilenamePreview = Preview, Template = SelectedTemplate };
            editor.UpdateFromTemplate();
        }

        /// <summary>
        /// The template editor (name, template, preview of the files); a saved template is kept, a deleted one removed.
        /// </summary>
        private void EditTemplate(TagToFilenameTemplate template)
        {
            if (template == null)
            {
                return;
            }

            var templates = _settingsProvider.Settings.Templates;
            // Snapshot of name and text: the dialog edits the template object in place, so a
            // cancel restores these values.
            var original = new TagToFilenameTemplate { Name = template.Name, Template = template.Template };
            var viewModel = new TagToFilenameEditTemplateViewModel(_tagToString)
            {
                TagToFilenamePreview = Preview, Template = template, NewTemplate = !templates.Contains(template)
            };
            var window = new TagToFilenameEditTemplateWindow { ViewModel = viewModel, DataContext = viewModel };
            // Blocks until the editor closes.
            window.ShowDialog();
            viewModel.Dispose();

            // Taken before any change; -1 for a template not yet in the list.
            var index = templates.IndexOf(template);
            // Cancel restores the snapshot; an accepted delete removes the template if it was
            // listed (a new one is simply dropped); an accepted new template is appended; an
            // accepted existing one has already been changed in place.
            if (window.DialogResult != true)
            {
                template.Name = original.Name;
                template.Template = original.Template;
            }
            else if (viewModel.DeleteTemplate)
            {
                if (index >= 0)
                {
                    templates.RemoveAt(index);
                }
            }
            else if (index < 0)
            {
                templates.Add(template);
            }

            // Saved on every path, including cancel.
            _settingsProvider.Save();
            Items = new ObservableCollection<string>(templates.Select(x => x.Name));
            // After an accepted edit, the selection follows the template, e.g. a new one appended
            // to three becomes index 3. After a cancel or delete, the old index is kept but
            // clamped: deleting the last of three at index 2 gives min(2, 1) = 1, and an empty
            // list gives -1.
            SelectedIndex = window.DialogResult == true && !viewModel.DeleteTemplate ? templates.IndexOf(template) : Math.Min(SelectedIndex, Items.Count - 1);
        }

        /// <summary>
        /// Moves (or copies) the files to the previewed destinations; the library, play queue and pictures follow
        /// (TagToFilenameUnitOfWork), files not in the library are offered to it, and the window closes.
        /// </summary>
        private async void ExecuteRename(object window)
        {
            // Checked again here because the command's can-execute is not re-evaluated before
            // every call.
            if (SelectedTemplate == null || IsExecuting || Preview.Items.Count == 0)
            {
                return;
            }

            IsExecuting = true;
            // Fixed once from the mode at the start: File.Copy leaves the source in place,
            // File.Move removes it.
            Action<string, string> fileAction = RenameMode == RenameMode.RenameAndCopy ? File.Copy : File.Move;
            // Preview.Items.ToList() passes a separate list of the same items; progress text comes
            // back through this object's ReportProgress.
            var newFiles = await _unitOfWork.RenameWithFileAction(fileAction, new CancellationTokenSource(),
                HeliumGlobal.Instance.RenameFilesMoveRemaining, Preview.Items.ToList(), this);
            IsExecuting = false;
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new FilesRenamedEvent());
            // Only the files the unit of work returns as new are handed to the library add, and
            // only when there are any.
            if (newFiles.Count > 0)
            {
                GeneralAppHelpers.GeneralAddToDbDirect(newFiles.ToList());
            }

            // Closes the dialog as accepted, reusing SaveCommand's handling of the window
            // parameter.
            SaveCommand.Execute(window);
        }
    }
}
