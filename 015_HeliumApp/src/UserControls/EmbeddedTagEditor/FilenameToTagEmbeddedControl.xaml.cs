/*
 * Hosts the filename-to-tag template editor and passes the user's template choices out to whoever
 * embeds it. The constructor links a private view model to the edit field: the view model reads
 * the caret position from the field, and it calls back into this control whenever the template
 * changes. That callback forwards the template, the full-path flag and the active result set to
 * UpdateTemplateForItemAction. Selecting a file repopulates the view model, and editing templates
 * reloads the template list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Features.FilenameToTag;
using Helium.App.Features.NewFilenameToTag;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Types;
using Helium.FilenameToTag;

namespace Helium.App.UserControls.EmbeddedTagEditor
{
    /// <summary>
    /// Interaction logic for FilenameToTagEmbeddedControl.xaml
    /// </summary>
    public partial class FilenameToTagEmbeddedControl : UserControl
    {
        private readonly FilenameToTagEditorViewModel _viewModel = new FilenameToTagEditorViewModel();

        public Action<string, bool, ResultSet> UpdateTemplateForItemAction { get; set; }

        public string ActiveTemplate => _viewModel.Template;

        public FilenameToTagEmbeddedControl()
        {
            InitializeComponent();

            // The view model reports each template change through this callback, which then relays
            // it to the host.
            _viewModel.UpdateTemplateFromViewModel = UpdateTemplateFromViewModel;
            // The view model reads the caret index from the edit field each time it needs it,
            // instead of keeping a copy that could go stale.
            _viewModel.GetCaretPosition += () => EditField.CaretIndex;
            EditField.EditTemplatesAction += OnEditTemplates;
            DataContext = _viewModel;

        }

        private void OnEditTemplates()
        {
            EditFn2tTemplatesWindow.EditTemplates();
            // The template list is reloaded as soon as the editing call returns, so the view model
            // sees the edited set.
            _viewModel.ReloadTemplates();
        }

        private void EditTemplatesButton_Click(object sender, RoutedEventArgs e) => OnEditTemplates();

        public void NewFileSelected(TagItem item) => _viewModel.Populate(item);

        /// <summary>
        /// If the host has not set UpdateTemplateForItemAction, template changes are dropped
        /// without error.
        /// </summary>
        public void UpdateTemplateFromViewModel()
            => UpdateTemplateForItemAction?.Invoke(_viewModel.Template, _viewModel.UseFullPath, _viewModel.ActiveResultSet);
    }
}
