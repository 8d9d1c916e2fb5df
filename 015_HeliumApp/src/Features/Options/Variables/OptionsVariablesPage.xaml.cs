/*
 * Runs the user-variables options page: an editable grid of name/value rows backed by
 * OptionsVariablesVm. The view model builds its rows once, in its constructor, from
 * HeliumGlobal.Instance.UserVariables. The Add command appends a placeholder row, and the Delete
 * command removes the row the grid has selected. SaveSettings turns the rows back into a
 * dictionary, stores it on HeliumGlobal and passes the same dictionary to the IUserVariables
 * service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Variables
{
    public partial class OptionsVariablesPage : Page, IOptionsPage
    {
        private readonly OptionsVariablesVm _vm = new OptionsVariablesVm();
        
        public string SearchContents { get; set; }

        public OptionsVariablesPage()
        {
            InitializeComponent();

            DataContext = _vm;
        }

        public static void Populate()
        {

        }

        public void SaveSettings()
        {
            var variableService = ServiceLocator.Instance.Resolve<IUserVariables>();

            // Rows are written by key, so a later row replaces an earlier one with the same name:
            // rows ("a","1") and ("a","2") save as a=2.
            var dict = new Dictionary<string, string>();

            foreach (var item in _vm.Items)
            {
                dict[item.Variable] = item.Value;
            }

            // The global setting is replaced with the new dictionary before the service is told,
            // so both hold the same set of pairs.
            HeliumGlobal.Instance.UserVariables = dict;

            variableService.SetVariables(dict);
        }

        private void GridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // Gives the view model the selected row, which is what DeleteCommand's can-execute
            // check and ExecuteDelete use.
            _vm.SelectedItem = (VariableItem)GridView.SelectedItem;
        }
    }

    public class VariableItem : ViewModelBase
    {
        private string _variable;
        private string _value;

        public string Variable
        {
            get { return _variable; }
            set
            {
                _variable = value;
                OnPropertyChanged(() => Variable);
            }
        }
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// True only when both name and value are non-null and non-empty; a row with name "x" and
        /// an empty value gives false.
        /// </summary>
        public bool IsNotEmpty
        {
            get
            {
                return !string.IsNullOrEmpty(Variable) && !string.IsNullOrEmpty(Value);
            }
        }
    }

    public class OptionsVariablesVm : ViewModelBase
    {
        public RelayCommand AddCommand { get; }
        public RelayCommand DeleteCommand { get; }

        private bool CanDelete => SelectedItem != null;

        private ObservableCollection<VariableItem> _items = new ObservableCollection<VariableItem>();

        /// <summary>
        /// If reading the global variables throws, the error is logged and the grid opens with
        /// whatever rows were collected before the failure, possibly none.
        /// </summary>
        public OptionsVariablesVm()
        {
            _items.Clear();

            var items = new List<VariableItem>();

            try
            {
                var keys = HeliumGlobal.Instance.UserVariables.Keys;
                
                foreach (var variable in keys)
                {
                    items.Add(new VariableItem()
                    {
                        Variable = variable,
                        Value = HeliumGlobal.Instance.UserVariables[variable]
                    });
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Error("Unable to load OptionsVariablesVm: " + ex.Message);
            }

            AddCommand = new RelayCommand(ExecuteAdd);
            // Delete is enabled only while a row is selected, as CanDelete shows.
            DeleteCommand = new RelayCommand(ExecuteDelete, () => CanDelete);

            // Assigning through the Items setter raises a property change, so bindings switch to
            // the newly built collection.
            Items = new ObservableCollection<VariableItem>(items);
        }

        public ObservableCollection<VariableItem> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public VariableItem SelectedItem { get; set; }

        /// <summary>
        /// The new row starts with "-" for both name and value, so it is non-empty and can be seen
        /// and edited in the grid.
        /// </summary>
        private void ExecuteAdd(object param)
        {
            Items.Add(new VariableItem() { Variable = "-", Value = "-" });
        }

        private void ExecuteDelete(object param)
        {
            Items.Remove(SelectedItem); 
        }
    }
}
