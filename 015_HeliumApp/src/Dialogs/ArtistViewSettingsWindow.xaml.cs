/*
 * A modal dialog for changing how the artist view is grouped, sub-grouped and sorted. The
 * constructor fills the controls from the settings held on HeliumGlobal.Instance via Populate. The
 * confirm button's handler writes the controls back with Save and closes the dialog with a true
 * result. ShowArtistViewSettingsWindow opens the dialog and publishes an
 * ArtistViewOptionsChangedEvent only when that true result comes back, so listeners see settings
 * that are already updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Helium.App.Classes;
using Helium.App.Features.Options.Views;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.UserControls;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for ArtistViewSettingsWindow.xaml
    /// </summary>
    public partial class ArtistViewSettingsWindow : ImBaseWindow
    {
        /// <summary>
        /// Static entry point that shows the dialog and announces a confirmed change to the rest of
        /// the application.
        /// </summary>
        public static void ShowArtistViewSettingsWindow()
        {
            var viewSettings = new ArtistViewSettingsWindow();
            // ShowDialog blocks until the window closes. The result is true only when Button_Click
            // set DialogResult; closing any other way gives false or null, and no event is sent.
            bool? result = viewSettings.ShowDialog();

            if (result.HasValue && result.Value)
            {
                IEventAggregator eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
                eventAggregator.Publish(new ArtistViewOptionsChangedEvent());
            }
        }

        public ArtistViewSettingsWindow()
        {
            InitializeComponent();
            // Populate runs right after InitializeComponent because it needs the named XAML
            // controls to exist.
            Populate();
            Owner = (Window)Application.Current.MainWindow;
            GroupingSp.Visibility = System.Windows.Visibility.Visible;
            SubGroupingSp.Visibility = System.Windows.Visibility.Visible;
        }

        public void Populate()
        {
            GroupingField.ItemsSource = OptionViewContentTypes.ArtistGroupContainers;
            // When no container matches the current mode, FirstOrDefault yields null. Unless the
            // list itself holds a null, IndexOf then returns -1, which leaves the combo box with
            // no selection rather than throwing.
            var selectedGroupField = OptionViewContentTypes.ArtistGroupContainers
                .FirstOrDefault(x => x.GroupField == HeliumGlobal.Instance.ArtistGroupMode);
            var groupFieldIndex = OptionViewContentTypes.ArtistGroupContainers.IndexOf(selectedGroupField);
            GroupingField.SelectedIndex = groupFieldIndex;

            // Both radio buttons are set explicitly so the pair always shows exactly one
            // direction, whatever the XAML defaults are.
            if (HeliumGlobal.Instance.ArtistGroupingDescending)
            {
                GroupDesc.IsChecked = true;
                GroupAsc.IsChecked = false;
            }
            else
            {
                GroupDesc.IsChecked = false;
                GroupAsc.IsChecked = true;
            }

            SubGroupingField.ItemsSource = OptionViewContentTypes.ArtistSubGroupContainers;
            // Same lookup as for grouping, with the same -1 result when the saved sub-group has no
            // matching container.
            var selectedSubGroupField = OptionViewContentTypes.ArtistSubGroupContainers
                .FirstOrDefault(x => x.GroupField == HeliumGlobal.Instance.ArtistSubGroup);
            var subGroupFieldIndex = OptionViewContentTypes.ArtistSubGroupContainers.IndexOf(selectedSubGroupField);
            SubGroupingField.SelectedIndex = subGroupFieldIndex;

            if (HeliumGlobal.Instance.ArtistSubGroupingDescending)
            {
                SubGroupDesc.IsChecked = true;
                SubGroupAsc.IsChecked = false;
            }
            else
            {
                SubGroupDesc.IsChecked = false;
                SubGroupAsc.IsChecked = true;
            }

            // All three sort combo boxes share one item list, so the same field can be chosen at
            // more than one sort level.
            ArtistSort1.ItemsSource = OptionViewContentTypes.ArtistItems;
            ArtistSort2.ItemsSource = OptionViewContentTypes.ArtistItems;
            ArtistSort3.ItemsSource = OptionViewContentTypes.ArtistItems;

            // av refers to the global template, so the three lookups below read the live settings.
            var av = HeliumGlobal.Instance.ArtistViewTemplate;
            var selectedField = OptionViewContentTypes.ArtistItems
                .FirstOrDefault(x => x.SortField == av.SortField1);
            var fieldIndex = OptionViewContentTypes.ArtistItems.IndexOf(selectedField);
            ArtistSort1.SelectedIndex = fieldIndex;

            selectedField = OptionViewContentTypes.ArtistItems
                .FirstOrDefault(x => x.SortField == av.SortField2);
            fieldIndex = OptionViewContentTypes.ArtistItems.IndexOf(selectedField);
            ArtistSort2.SelectedIndex = fieldIndex;

            selectedField = OptionViewContentTypes.ArtistItems
                .FirstOrDefault(x => x.SortField == av.SortField3);
            fieldIndex = OptionViewContentTypes.ArtistItems.IndexOf(selectedField);
            ArtistSort3.SelectedIndex = fieldIndex;

            if (av.DescendingSort1)
            {
                ArtSortDesc1.IsChecked = true;
                ArtSortAsc1.IsChecked = false;
            }
            else
            {
                ArtSortDesc1.IsChecked = false;
                ArtSortAsc1.IsChecked = true;
            }

            if (av.DescendingSort2)
            {
                ArtSortDesc2.IsChecked = true;
                ArtSortAsc2.IsChecked = false;
            }
            else
            {
                ArtSortDesc2.IsChecked = false;
                ArtSortAsc2.IsChecked = true;
            }

            if (av.DescendingSort3)
            {
                ArtSortDesc3.IsChecked = true;
                ArtSortAsc3.IsChecked = false;
            }
            else
            {
                ArtSortDesc3.IsChecked = false;
                ArtSortAsc3.IsChecked = true;
            }
        }

        public void Save()
        {
            // The as-cast gives null when nothing is selected, for example after a -1 index from
            // Populate. In that case the stored sort field is left as it was instead of being
            // cleared.
            var item = ArtistSort1.SelectedItem as ArtistSortItemContainer;
            if (item != null)
                HeliumGlobal.Instance.ArtistViewTemplate.SortField1 = item.SortField;
            item = ArtistSort2.SelectedItem as ArtistSortItemContainer;
            if (item != null)
                HeliumGlobal.Instance.ArtistViewTemplate.SortField2 = item.SortField;
            item = ArtistSort3.SelectedItem as ArtistSortItemContainer;
            if (item != null)
                HeliumGlobal.Instance.ArtistViewTemplate.SortField3 = item.SortField;

            // Only the descending buttons are read, and ascending is implied. GetValueOrDefault
            // turns a null IsChecked into false, which means ascending.
            HeliumGlobal.Instance.ArtistViewTemplate.DescendingSort1 = ArtSortDesc1.IsChecked.GetValueOrDefault();
            HeliumGlobal.Instance.ArtistViewTemplate.DescendingSort2 = ArtSortDesc2.IsChecked.GetValueOrDefault();
            HeliumGlobal.Instance.ArtistViewTemplate.DescendingSort3 = ArtSortDesc3.IsChecked.GetValueOrDefault();

            // A missing group selection keeps the previous group mode, but the direction below is
            // written regardless.
            var group = GroupingField.SelectedItem as ArtistGroupContainer;
            if (group != null)
                HeliumGlobal.Instance.ArtistGroupMode = group.GroupField;
            HeliumGlobal.Instance.ArtistGroupingDescending = GroupDesc.IsChecked.GetValueOrDefault();

            var subGroup = SubGroupingField.SelectedItem as ArtistSubGroupContainer;
            if (subGroup != null)
                HeliumGlobal.Instance.ArtistSubGroup = subGroup.GroupField;
            HeliumGlobal.Instance.ArtistSubGroupingDescending = SubGroupDesc.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Save runs before DialogResult is set. Setting DialogResult on a modal window ends
        /// ShowDialog, so the settings are already stored when the caller publishes the change
        /// event.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Save();
            DialogResult = true;
            Close();
        }
    }
}
