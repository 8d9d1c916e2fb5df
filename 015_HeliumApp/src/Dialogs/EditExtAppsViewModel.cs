/*
 * Backs a dialog for editing an external-application parameter string. The menu items are copied
 * from ExtAppsMenuHelper and sorted by label. AddVariableCommand inserts the chosen token into
 * Parameters at the caret position the view reports. GetCaretIndex must be set, normally through
 * Init, before the command runs.
 */
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
    public class EditExtAppsViewModel : ViewModelBase
    {
        private string _parameters;
        public ObservableCollection<MenuItem> VariableItems { get; set; }
        public RelayCommand AddVariableCommand { get; }
        public Func<int> GetCaretIndex { get; set; }
        public Action CloseMenuAction { get; set; }

        public string Parameters
        {
            get => _parameters;
            set
            {
                if (_parameters != value)
                {
                    _parameters = value;
                    OnPropertyChanged(() => Parameters);
                }
            }
        }

        public EditExtAppsViewModel()
        {
            // Builds a new collection sorted by Text, so the shared static list keeps its own
            // order.
            VariableItems = new ObservableCollection<MenuItem>(ExtAppsMenuHelper.MenuItemsExtApps.OrderBy(x => x.Text));
            AddVariableCommand = new RelayCommand(AddVariableExecute);
        }

        public void Init(string parameters, Func<int> getCaretIndex, Action closeMenuAction)
        {
            Parameters = parameters;
            GetCaretIndex = getCaretIndex;
            CloseMenuAction = closeMenuAction;
        }

        private void AddVariableExecute(object param)
        {
            var el = GetCaretIndex.Invoke();

            // For example, with Parameters "/a /b", caret 3 and param "%title%", the result is "/a
            // %title%/b".
            if (el > 0)
            {
                var part1 = _parameters.Substring(0, el);
                var part2 = _parameters.Substring(el);
                _parameters = part1 + (string)param + part2;
            }
            else
                _parameters += (string)param;

            // The field was written directly, bypassing the setter, so the change notification is
            // raised here for the bound view to see the new text.
            this.OnPropertyChanged(nameof(Parameters));

            CloseMenuAction?.Invoke();
        }
    }
}
