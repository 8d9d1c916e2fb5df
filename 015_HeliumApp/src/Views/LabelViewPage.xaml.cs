/*
 * A WPF page that shows the labels held by a view model in a list box and lets the user filter,
 * jump to and open them. The constructor looks up the view model in application resources, wires
 * its animation, filter and scroll-to-letter events and a debounce timer, then makes it the data
 * context. Page_Loaded and Rebind await a view-model refresh before giving the Labels collection
 * to the list box, and filter changes go through RefreshWithFilter, which reassigns ItemsSource
 * the same way. The page also answers the view model's file selection, command lookup and status
 * bar text through the interfaces it implements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Exceptionless;
using Helium.App.Helpers;

using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Models;
using Telerik.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Views
{
    public partial class LabelViewPage : Page, IRefresh, ISelectFile, IEventListener, IActiveVm, IStatusbar
    {
        private readonly LabelViewVm _vm;

        public LabelViewPage()
        {
            InitializeComponent();

            // The view model is read from Application.Current.Resources rather than created here,
            // so any other reader of that resource sees the same instance. If the resource is
            // missing or of another type, _vm is null and the next line that uses it throws.
            _vm = Application.Current.Resources["LabelViewVm"] as LabelViewVm;
            _sb = FindResource("ProgressDiscStoryboardLbl") as Storyboard;

            _vm.SetAnimationState += b => GeneralAppHelpers.SetAnimationState(b, _sb);
            
            _vm.BindInterfaces(this, this);

             PictureFilterUserControl.FilterChanged += () =>
             {            
                 _vm.PictureFilter = PictureFilterUserControl.PictureFilter;                  
             };

            _vm.ScrollToLetterAction += s =>
            {
                // This takes the first label whose name starts with the given string, comparing
                // case-insensitively in the invariant culture. With no match the list does not
                // scroll.
                var label = _vm.Labels.FirstOrDefault(x => x.LabelName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));

                if (label != null)
                    lb.ScrollIntoView(label);
            };

            // The filter is debounced at 650 ms. Each qualifying keystroke restarts this timer, so
            // the filter is applied only after typing pauses for that long.
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(650)
            };

            _timer.Tick += OnTimerTick;

            DataContext = _vm;
        }


        public void SetNeedsRefresh() { }

        public void RebindInterfaces()
        {
            _vm.BindInterfaces(this, this);
        }

        public async Task Rebind()
        {
            await _vm.Refresh();
            // ItemsSource is set only after the refresh has been awaited, so the list box is bound
            // to the collection as it stands after the refresh.
            lb.ItemsSource = _vm.Labels;
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;

            GeneralAppHelpers.ActiveViewType = ViewTypes.Labels;

            lb.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

            await _vm.Refresh();
            lb.ItemsSource = _vm.Labels;
        }

        private void LabelViewPage_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // RemoveHandler compares delegates by target and method, so this new delegate still
            // removes the one added in Page_Loaded.
            lb.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
        }

        private void RefreshWithFilter()
        {
            _vm.RefreshWithFilter();
            lb.ItemsSource = _vm.Labels;
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The timer stops on its first tick, so it fires once per pause. If the text equals
            // the current FilterString, nothing is refreshed.
            _timer.Stop();

            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                RefreshWithFilter();
            }
        }


        public async Task GlobalRefresh()
        {
            // Unlike Rebind, this does not reassign ItemsSource after the refresh.
            await _vm.Refresh();
        }

        public void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = default(DateTime?),  object dataObject = null)
        {
            // Only OptionsUpdated is handled. It reapplies the letters-navigation setting in the
            // same way as Page_Loaded, and every other event is ignored.
            if (eventType == EventTypes.OptionsUpdated)
            {
                LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public void RefreshData()
        {
            lb.ItemsSource = _vm.Labels;         
        }

        private void ShowSelectedLabel()
        {
            var label = (Models.Types.HeliumLabel)lb.SelectedItem;
            if (label == null)
                return;

            GeneralAppHelpers.GetMainWindow.ShowLabelDetails(label.LabelId, true);

        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (lb.SelectedItem != null)
                ShowSelectedLabel();
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text shorter than three characters clears the filter at once, without the timer, and
            // refreshes only if a filter was active. For example, deleting "abc" down to "ab"
            // drops the filter immediately, while typing "abcd" restarts the timer.
            if (FilterTextBox.Text.Length < 3) 
            {
                if (_vm.FilterString != String.Empty)
                {
                    _vm.FilterString = String.Empty;
                    RefreshWithFilter();
                }
            }
            else
            {
                _timer.Stop();
                _timer.Start();
            }
        }

        private void ViewMode_OnClick(object sender, RoutedEventArgs e)
        {
            var radioButton = (RadRadioButton) sender;
            var tag = (string)radioButton.Tag;

            // A click on the mode that is already active returns early. Any other click flips
            // IsCardView and then swaps both the items panel and the item template to match.
            if (tag == "Thumbnails" && _vm.IsThumbnailView)
                return;

            if (tag == "Cardview" && _vm.IsCardView)
                return;


            _vm.IsCardView = !_vm.IsCardView;

            if (_vm.IsCardView)
            {
                var dataTemplate = FindResource("LabelCardviewTemplate") as DataTemplate;
                var itemsPanelTemplate = FindResource("LabelCardViewItemsPanelTemplate") as ItemsPanelTemplate;

                lb.ItemsPanel = itemsPanelTemplate;
                lb.ItemTemplate = dataTemplate;
            }
            else
            {
                var dataTemplate = FindResource("LabelThumbnailTemplate") as DataTemplate;
                var itemsPanelTemplate = FindResource("LabelThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;

                lb.ItemsPanel = itemsPanelTemplate;
                lb.ItemTemplate = dataTemplate;
            }
        }

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises TextChanged, which takes the short-text path above.
            // BlockRefresh is raised only around that assignment, and an explicit view-model
            // RefreshWithFilter follows. Unlike the page's RefreshWithFilter, this call does not
            // reassign ItemsSource.
            _vm.BlockRefresh = true;
            FilterTextBox.Text = string.Empty;
            _vm.BlockRefresh = false;

            _vm.RefreshWithFilter();
            

        }

        private void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ShowSelectedLabel();
            }
        }

        private void IncrementalSearch(char ch)
        {
            // Keys more than one second apart start a new search string. For example, "r", "o" and
            // "c" typed within a second of each other build "roc", the first length that searches,
            // while a pause and then "x" restarts the string at "x".
            if ((DateTime.Now - _lastKeyPressTime) > new TimeSpan(0, 0, 1))
                _searchString = ch.ToString();
            else
                _searchString += ch.ToString();

            _lastKeyPressTime = DateTime.Now;

            if (_searchString.Length < 3)
                return;

            var label = _vm.Labels.FirstOrDefault(x => x.LabelName.StartsWith(_searchString, StringComparison.InvariantCultureIgnoreCase));

            if (label == null)
                return;


            // IndexOf returns -1 when the label found in the view model is not among the list
            // box's items, and then nothing is selected.
            var indx = lb.Items.IndexOf(label);

            if (indx < 0)
                return;

            lb.SelectedIndex = indx;
            lb.ScrollIntoView(label);
        }

        public ViewModelBase ViewModel { get; }
        public RelayCommand CommandByKey(string key)
        {
            // The map is rebuilt on every call from the view model's current command properties.
            // An unknown key returns null.
            var dic = new Dictionary<string, RelayCommand>()
            {
                {"EditLabelCommand", _vm.EditLabelCommand},
                {"ChangeLabelPictureCommand", _vm.ChangeLabelPictureCommand},
                {"DownloadLabelPictureCommand", _vm.DownloadLabelPictureCommand},
                {"ClearLabelPictureCommand", _vm.ClearLabelPictureCommand},
                {"Label_ViewOriginalCommand", _vm.ViewOriginalCommand},
            };

            return dic.ContainsKey(key) ? dic[key] : null;
        }

        /// <summary>
        /// The count comes from _vm.Labels and is followed by the two looked-up words. For example,
        /// 12 labels gives 12 and then the strings for "labels" and "shown".
        /// </summary>
        public string StatusbarText => $"{_vm.Labels.Count} {"labels".GetString(StringCasing.Normal)} {"shown".GetString(StringCasing.Normal)}";

        
        private readonly DispatcherTimer _timer;
        private readonly Storyboard _sb;
        /// <summary>
        /// This field and _lastKeyPressTime carry the incremental search state between key presses.
        /// _lastKeyPressTime starts at DateTime.MinValue, so the first key always begins a new
        /// search string.
        /// </summary>
        private string _searchString;
        private DateTime _lastKeyPressTime;

        

    }
}
