/*
 * Edits a global filter made of up to three criteria rows, with an And/Or operator between each
 * pair. On opening, it loads the filter saved in the global filter file. OK writes the filter back
 * to that file, and Save and Load exchange it with a file the user picks. Rows are turned into a
 * list of AdvancedSearchFieldHolder objects and given to the query engine from ServiceLocator,
 * which renders them as an SQL condition or as text. OK is enabled only while the first row is
 * valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Converters;
using Helium.App.UserControls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for GlobalFilterWindow.xaml
    /// </summary>
    public partial class GlobalFilterWindow : RadWindow
    {
        /// <summary>
        /// Collects the rows as a chain: row 2 is taken only if row 1 is valid, and row 3 only if
        /// row 2 is valid. For example, with rows 1 and 3 valid and row 2 invalid, the list holds
        /// one entry. Each entry's combine field comes from the operator after its row, and row 3
        /// gets none.
        /// </summary>
        List<AdvancedSearchFieldHolder> ControlsToHolders
        {
            get
            {
                var result = new List<AdvancedSearchFieldHolder>();

                if (FilterUserControl.IsValid)
                {
                    AdvancedSearchFieldHolder queryCriteria = FilterUserControl.ToHolder;

                    // Only the text "Or", in any casing, gives Or; null, empty or any other text
                    // gives And.
                    if (Operator1.Text != null && Operator1.Text.Equals("Or", StringComparison.InvariantCultureIgnoreCase))
                        queryCriteria.ExpressionCombineField = new ExpressionCombineField{ CombineType = ExpressionCombineType.Or};
                    else
                        queryCriteria.ExpressionCombineField = new ExpressionCombineField { CombineType = ExpressionCombineType.And };

                    result.Add(queryCriteria);

                    if (FilterUserControl2.IsValid)
                    {
                        queryCriteria = FilterUserControl2.ToHolder;

                        if (Operator2.Text != null && Operator2.Text.Equals("Or", StringComparison.InvariantCultureIgnoreCase))
                            queryCriteria.ExpressionCombineField = new ExpressionCombineField { CombineType = ExpressionCombineType.Or };
                        else
                            queryCriteria.ExpressionCombineField = new ExpressionCombineField { CombineType = ExpressionCombineType.And };

                        result.Add(queryCriteria);

                        if (FilterUserControl3.IsValid)
                        {
                            queryCriteria = FilterUserControl3.ToHolder;
                            result.Add(queryCriteria);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Reverses ControlsToHolders: fills as many rows as the list has entries, up to three. It
        /// sets each operator to index 1 for Or and 0 for anything else, so the combo box is
        /// expected to list And before Or.
        /// </summary>
        void setDataFromHolders(List<AdvancedSearchFieldHolder> queryData)
        {
            // A null list, or an entry among the first two without a combine field, throws here.
            if (queryData.Count > 0)
            {
                FilterUserControl.SetDataFromHolder(queryData[0]);
                if (queryData[0].ExpressionCombineField.CombineType == ExpressionCombineType.Or)
                    Operator1.SelectedIndex = 1;
                else
                    Operator1.SelectedIndex = 0;

                if (queryData.Count > 1)
                {
                    FilterUserControl2.SetDataFromHolder(queryData[1]);

                    if (queryData[1].ExpressionCombineField.CombineType == ExpressionCombineType.Or)
                        Operator2.SelectedIndex = 1;
                    else
                        Operator2.SelectedIndex = 0;

                    if (queryData.Count > 2)
                    {
                        FilterUserControl3.SetDataFromHolder(queryData[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first row decides validity; rows 2 and 3 being invalid just leaves them out of
        /// the filter.
        /// </summary>
        private bool isValid
        {
            get
            {
                return FilterUserControl.IsValid;
            }
        }

        public GlobalFilterWindow()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;

            // Any read or parse failure is swallowed, leaving the rows at their defaults and the
            // OK button in its initial state.
            if (File.Exists(TalrofenHelpers.GlobalFilterFile))
            {
                try
                {
                    string result = File.ReadAllText(TalrofenHelpers.GlobalFilterFile);
                    var queryData = JsonConvert.DeserializeObject<List<AdvancedSearchFieldHolder>>(result);
                    setDataFromHolders(queryData);
                    OKButton.IsEnabled = isValid;
                }
                catch
                {
                }
            }

            // Every row re-checks the OK button on change, even though only the first row's
            // validity counts.
            FilterUserControl.OnFilterUpdate += (sender, args) => { OKButton.IsEnabled = isValid; };
            FilterUserControl2.OnFilterUpdate += (sender, args) => { OKButton.IsEnabled = isValid; };
            FilterUserControl3.OnFilterUpdate += (sender, args) => { OKButton.IsEnabled = isValid; };
        }

        /// <summary>
        /// Overwrites the global filter file with the current rows, then closes with DialogResult
        /// true so the caller can pick up the new filter.
        /// </summary>
        private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var queryData = ControlsToHolders;
            string jsonResult = JsonConvert.SerializeObject(queryData);
            File.WriteAllText(TalrofenHelpers.GlobalFilterFile, jsonResult);
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Applies the rows to the query engine without saving or closing. It builds the list
        /// differently from ControlsToHolders: row 1 is always included without a validity check,
        /// and rows 2 and 3 are each checked on their own, so row 3 can be included when row 2 is
        /// not.
        /// </summary>
        private void APAButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var queryCriteria = new List<AdvancedSearchFieldHolder>();

            AdvancedSearchFieldHolder field = FilterUserControl.ToHolder;
            if (Operator1.Text != null && Operator1.Text.Equals("Or", StringComparison.InvariantCultureIgnoreCase))
                field.ExpressionCombineField = new ExpressionCombineField { CombineType = ExpressionCombineType.Or };
            else
                field.ExpressionCombineField = new ExpressionCombineField { CombineType = ExpressionCombineType.And };

            queryCriteria.Add(field);

            if (FilterUserControl2.IsValid)
            {
                field = FilterUserControl2.ToHolder;

                if (Operator2.Text != null && Operator2.Text.Equals("Or", StringComparison.InvariantCultureIgnoreCase))
                    field.ExpressionCombineField = new ExpressionCombineField { CombineType = ExpressionCombineType.Or };
                else
                    field.ExpressionCombineField = new ExpressionCombineField { CombineType = ExpressionCombineType.And };

                queryCriteria.Add(field);
            }

            if (FilterUserControl3.IsValid)
            {
                field = FilterUserControl3.ToHolder;
                queryCriteria.Add(field);
            }

            var queryEngine = ServiceLocator.Instance.QueryEngine;
            queryEngine.QueryData = queryCriteria;
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Replaces the engine's QueryData with the current rows as a side effect, then asks it for
        /// the condition. "()" is taken to mean no criteria and becomes an empty string.
        /// </summary>
        public string FilterAsSql
        {
            get
            {
                var queryEngine = ServiceLocator.Instance.QueryEngine;
                queryEngine.QueryData = ControlsToHolders;
                string where = queryEngine.GetQuery();

                if (where == "()")
                    where = string.Empty;

                return where;
            }
        }

        /// <summary>
        /// Renders the current rows as readable text without setting the engine's QueryData.
        /// </summary>
        public string FilterAsText
        {
            get
            {
                var queryEngine = ServiceLocator.Instance.QueryEngine;
                return queryEngine.HolderToText(ControlsToHolders);
            }
        }

        private void ResetButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            FilterUserControl.Reset();
            FilterUserControl2.Reset();
            FilterUserControl3.Reset();
            // OK is enabled here whatever the reset rows' validity.
            OKButton.IsEnabled = true;
        }

        /// <summary>
        /// Exports the current rows to a user-chosen JSON file; the global filter file is left
        /// alone, and cancelling the dialog does nothing.
        /// </summary>
        private void SaveButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "Json files|*.json";
            dialog.DefaultExt = ".json";

            var result = dialog.ShowDialog();
            if (result == true)
            {
                var queryData = ControlsToHolders;
                string jsonResult = JsonConvert.SerializeObject(queryData);
                File.WriteAllText(dialog.FileName, jsonResult);
            }
        }

        private void LoadButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Json files|*.json";
            dialog.DefaultExt = ".json";

            var result = dialog.ShowDialog();
            if (result == true)
            {
                // Clears all rows first, so rows missing from a file with fewer than three entries
                // do not keep their old values.
                FilterUserControl.Reset();
                FilterUserControl2.Reset();
                FilterUserControl3.Reset();

                // Unlike the constructor, read or parse errors here are not caught.
                string jsonResult = File.ReadAllText(dialog.FileName);
                var queryData = JsonConvert.DeserializeObject<List<AdvancedSearchFieldHolder>>(jsonResult);
                setDataFromHolders(queryData);
            }
        }
    }
}
