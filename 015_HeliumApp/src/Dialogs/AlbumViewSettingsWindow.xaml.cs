/*
 * Shows a modal dialog that loads album grouping and a three-level album sort from the
 * HeliumGlobal singleton into combo boxes and paired ascending/descending toggles, and writes the
 * edited values back. ShowAlbumViewSettingsWindow builds the window, and the constructor calls
 * Populate before the dialog is shown. Button_Click calls Save, sets DialogResult to true and
 * closes. Only then does the static method publish AlbumViewOptionsChangedEvent, so closing the
 * dialog any other way changes no settings and publishes nothing.
 */
using Helium.App.Classes;
using Helium.App.Features.Options.Views;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.UserControls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Helium.App.Dialogs
{
	/// <summary>
	/// Interaction logic for AlbumViewSettingsWindow.xaml
	/// </summary>
	public partial class AlbumViewSettingsWindow : ImBaseWindow
	{

		public static void ShowAlbumViewSettingsWindow()
		{
			var window = new AlbumViewSettingsWindow();
			var res = window.ShowDialog();
			// ShowDialog returns a nullable bool, and only the true set in Button_Click counts as
			// confirmation.
			if (res.HasValue && res.Value)
			{
				var e = ServiceLocator.Instance.Resolve<IEventAggregator>();
				e.Publish(new AlbumViewOptionsChangedEvent());
			}
		}

		public AlbumViewSettingsWindow()
		{
			InitializeComponent();
			Populate();
			Owner = (Window)Application.Current.MainWindow;
			GroupingSp.Visibility = Visibility.Visible;
		}

		public void Populate()
		{
			GroupingField.ItemsSource = OptionViewContentTypes.AlbumGroupContainers;

			var item = OptionViewContentTypes.AlbumGroupContainers.FirstOrDefault(x => x.GroupField == HeliumGlobal.Instance.AlbumGroupMode);
			// If no container matches the stored group mode, item is null and the index comes back
			// as -1, which leaves the combo box with no selection. Save then keeps the stored
			// mode.
			var index = OptionViewContentTypes.AlbumGroupContainers.IndexOf(item);
			GroupingField.SelectedIndex = index;

			// Both toggles of the pair are set explicitly, so exactly one of them starts checked
			// whatever the XAML defaults are.
			if (HeliumGlobal.Instance.AlbumGroupingDescending)
			{
				GroupDesc.IsChecked = true;
				GroupAsc.IsChecked = false;
			}
			else
			{
				GroupDesc.IsChecked = false;
				GroupAsc.IsChecked = true;
			}



			// All three sort boxes share one source list, so the same field can be chosen at more
			// than one sort level.
			AlbumSort1.ItemsSource = OptionViewContentTypes.AlbumItems;
			AlbumSort2.ItemsSource = OptionViewContentTypes.AlbumItems;
			AlbumSort3.ItemsSource = OptionViewContentTypes.AlbumItems;

			var template = HeliumGlobal.Instance.AlbumViewTemplate;

			// Each level is matched by SortField the same way as the grouping box, and a missing
			// match gives index -1.
			var albSortItem = OptionViewContentTypes.AlbumItems.FirstOrDefault(x => x.SortField == template.SortField1);
			var albItemIdx = OptionViewContentTypes.AlbumItems.IndexOf(albSortItem);
			AlbumSort1.SelectedIndex = albItemIdx;

			albSortItem = OptionViewContentTypes.AlbumItems.FirstOrDefault(x => x.SortField == HeliumGlobal.Instance.AlbumViewTemplate.SortField2);
			albItemIdx = OptionViewContentTypes.AlbumItems.IndexOf(albSortItem);
			AlbumSort2.SelectedIndex = albItemIdx;


			albSortItem = OptionViewContentTypes.AlbumItems.FirstOrDefault(x => x.SortField == HeliumGlobal.Instance.AlbumViewTemplate.SortField3);
			albItemIdx = OptionViewContentTypes.AlbumItems.IndexOf(albSortItem);
			AlbumSort3.SelectedIndex = albItemIdx;

			if (template.DescendingSort1)
			{
				AlbSortDesc1.IsChecked = true;
				AlbSortAsc1.IsChecked = false;
			}
			else
			{
				AlbSortDesc1.IsChecked = false;
				AlbSortAsc1.IsChecked = true;
			}

			if (template.DescendingSort2)
			{
				AlbSortDesc2.IsChecked = true;
				AlbSortAsc2.IsChecked = false;
			}
			else
			{
				AlbSortDesc2.IsChecked = false;
				AlbSortAsc2.IsChecked = true;
			}

			if (template.DescendingSort3)
			{
				AlbSortDesc3.IsChecked = true;
				AlbSortAsc3.IsChecked = false;
			}
			else
			{
				AlbSortDesc3.IsChecked = false;
				AlbSortAsc3.IsChecked = true;
			}
		}

		public void Save()
		{
			// Reads the current selection; a box left at index -1 has a null SelectedItem, so
			// that sort field keeps its stored value.
			HeliumGlobal.Instance.AlbumViewTemplate.SortField1 = (AlbumSort1.SelectedItem as AlbumSortItemContainer)?.SortField ?? HeliumGlobal.Instance.AlbumViewTemplate.SortField1;
			HeliumGlobal.Instance.AlbumViewTemplate.SortField2 = (AlbumSort2.SelectedItem as AlbumSortItemContainer)?.SortField ?? HeliumGlobal.Instance.AlbumViewTemplate.SortField2;
			HeliumGlobal.Instance.AlbumViewTemplate.SortField3 = (AlbumSort3.SelectedItem as AlbumSortItemContainer)?.SortField ?? HeliumGlobal.Instance.AlbumViewTemplate.SortField3;

			// IsChecked is a nullable bool, so an unchecked or indeterminate descending toggle
			// saves as ascending.
			HeliumGlobal.Instance.AlbumViewTemplate.DescendingSort1 = AlbSortDesc1.IsChecked == true;
			HeliumGlobal.Instance.AlbumViewTemplate.DescendingSort2 = AlbSortDesc2.IsChecked == true;
			HeliumGlobal.Instance.AlbumViewTemplate.DescendingSort3 = AlbSortDesc3.IsChecked == true;

			HeliumGlobal.Instance.AlbumGroupMode = (GroupingField.SelectedItem as AlbumGroupContainer)?.GroupField ?? HeliumGlobal.Instance.AlbumGroupMode;
			HeliumGlobal.Instance.AlbumGroupingDescending = GroupDesc.IsChecked == true;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Save();
			// ShowAlbumViewSettingsWindow checks this value before it publishes the change event.
			DialogResult = true;
			Close();
		}
	}
}
