using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.App.Features.TagToFilename.Helpers;
using Helium.App.Models;
using Helium.App.UserControls.General;
using Telerik.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Helium.App.UserControls
{
    /// <summary>
    ///     Interaction logic for AutoSuggestTextBox.xaml
    /// </summary>
    public partial class AutoSuggestTextBox : UserControl
    {
        #region Variables

        private readonly List<SuggestionItem> _suggestions = new();
        private readonly DispatcherTimer _timer;
        private int _storedCaretIndex;
        private string _storedMatch;
        private bool _blockEvents;

        #endregion

        #region Constructors

        public AutoSuggestTextBox()
        {
            InitializeComponent();
            SuggestionsLb.ItemsSource = _suggestions;

            // Each keystroke restarts this 750 ms timer, so suggestions are looked up only after
            // typing pauses that long.
            _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(750)};
            _timer.Tick += Timer_Tick;

            // Placeholder codes are sorted by display name. User variables are then appended
            // unsorted, with the dictionary key as Value and the stored text as Name.
            _suggestions = TagToFilenameHelper.MenuItems.Select(x => new SuggestionItem
                {Name = x.Text, Value = x.Value}).OrderBy(x => x.Name).ToList();

            var items = new List<SuggestionItem>();
            foreach (var key in HeliumGlobal.Instance.UserVariables.Keys)
                items.Add(new SuggestionItem {Value = key, Name = HeliumGlobal.Instance.UserVariables[key],});
            _suggestions.AddRange(items);
        }

        #endregion

        #region Custom Events

        public event RoutedEventHandler TextChanged
        {
            add => AddHandler(TextChangedEvent, value);
            remove => RemoveHandler(TextChangedEvent, value);
        }

        private void RaiseTextChangedEvent()
        {
            var newEventArgs = new RoutedEventArgs(TextChangedEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion

        #region Interface

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            "TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoSuggestTextBox));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(AutoSuggestTextBox),
                new FrameworkPropertyMetadata(string.Empty,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty IsMonoSpaceProperty =
            DependencyProperty.Register(nameof(IsMonoSpace), typeof(bool), typeof(AutoSuggestTextBox),
                new FrameworkPropertyMetadata(SourceProperty_PropertyChanged));

        public bool IsMonoSpace
        {
            get => (bool) GetValue(IsMonoSpaceProperty);
            set => SetValue(IsMonoSpaceProperty, value);
        }

        /// <summary>
        /// Setting IsMonoSpace to true gives the inner text box a fixed-width font.
        /// </summary>
        private static void SourceProperty_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (AutoSuggestTextBox) dobj;
            if (e.NewValue is bool isMono)
                ctrl.AutoSuggestBox.FontFamily =
                    isMono ? new FontFamily("Lucida Sans Typewriter") : new FontFamily("");
        }

        public int StoredCaretIndex => _storedCaretIndex;

        public int CaretIndex => AutoSuggestBox.CaretIndex;

        #endregion

        /// <summary>
        /// While _blockEvents is set, SelectSuggestion is writing the text itself, so the insertion
        /// neither raises TextChanged nor starts a new lookup.
        /// </summary>
        private void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (_blockEvents)
                return;
            
            // Stopping the timer first means each keystroke restarts the full wait instead of
            // firing on the earlier schedule.
            if (_timer.IsEnabled)
            {
                _timer.Stop();
            }

            var carretIndex = AutoSuggestBox.CaretIndex;
            _storedCaretIndex = carretIndex;

            // When the helper finds a position after the start, the match is the text between it
            // and the caret, lowercased. Otherwise the whole prefix up to the caret is the match,
            // with its case kept.
            var lastPos = AutoSuggestHelpers.PreviousIndexOf(AutoSuggestBox.Text, carretIndex);

            string match;
            if (lastPos > 0)
            {
                match = AutoSuggestBox.Text.Substring(lastPos + 1, _storedCaretIndex - (lastPos + 1))
                    .ToLowerInvariant();

                lastPos = match.IndexOf(' ');
                if (lastPos > 0)
                    match = match.Substring(0, lastPos);
            }
            else
            {
                match = _storedCaretIndex >= 0 ? AutoSuggestBox.Text.Substring(0, _storedCaretIndex) : AutoSuggestBox.Text;
            }

            // TextChanged is raised before the early returns, so listeners hear every typed edit
            // even when no lookup follows.
            RaiseTextChangedEvent();

            if (string.IsNullOrEmpty(match))
                return;

            // A bare "{" or "{{" starts no lookup.
            if (match == "{")
                return;

            if (match == "{{")
                return;

            _storedMatch = match;
            _timer.Start();
        }

        /// <summary>
        /// Runs once per pause. It keeps suggestions whose Value starts with the stored match. With
        /// no hits, the popup is left as it is.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();

            var results = _suggestions.Where(x => x.Value.StartsWith(_storedMatch))
                .ToList();

            if (results.Count <= 0)
                return;

            foreach (var code in results)
            {
                SuggestionsLb.ItemsSource = results;
                SuggestionsLb.SelectedIndex = 0;
                ResultsPopup.IsOpen = true;
                SuggestionsLb.Focus();
            }
        }

        /// <summary>
        /// Replaces the stored match that ends at the stored caret with the chosen Value and keeps
        /// the text after the caret. For example, with text "x{ar", caret 4, match "ar" and Value
        /// "ABC", the result is "x{ABC" and the caret lands at 4 - 2 + 3 = 5.
        /// </summary>
        private void SelectSuggestion()
        {
            // Inserts the suggestion into the textbox.
            if (SuggestionsLb.SelectedItem == null) return;
            ResultsPopup.IsOpen = false;
            var inputString = AutoSuggestBox.Text;

            var val = ((SuggestionItem) SuggestionsLb.SelectedItem).Value;
            var match = inputString.Substring(0, _storedCaretIndex - _storedMatch.Length);
            match += string.Concat(val.AsSpan(), inputString.AsSpan(_storedCaretIndex, inputString.Length - _storedCaretIndex));

            // The flag around the Text write stops OnTextChanged from treating the insertion as
            // typing.
            _blockEvents = true;
            AutoSuggestBox.Text = match;
            AutoSuggestBox.CaretIndex = _storedCaretIndex - _storedMatch.Length + val.Length;
            AutoSuggestBox.Focus();
            _blockEvents = false;
        }

        #region UI Events

        private void SuggestionsLb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectSuggestion();
        }

        private void SuggestionsLb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            e.Handled = true;
            SelectSuggestion();
        }

        private void SuggestionsLb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                ResultsPopup.IsOpen = false;
                AutoSuggestBox.Focus();
            }

            // Left and Right close the popup and put the caret one step before or after where
            // typing stopped.
            if (e.Key == Key.Left)
            {
                e.Handled = true;
                ResultsPopup.IsOpen = false;
                AutoSuggestBox.Focus();
                AutoSuggestBox.CaretIndex = _storedCaretIndex - 1;
            }

            if (e.Key == Key.Right)
            {
                e.Handled = true;
                ResultsPopup.IsOpen = false;
                AutoSuggestBox.Focus();
                AutoSuggestBox.CaretIndex = _storedCaretIndex + 1;
            }
        }

        #endregion
    }
}
