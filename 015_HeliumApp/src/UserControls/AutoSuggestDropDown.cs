/*
 * Provides a text box that, after a 750 ms pause in typing, offers completions for the fragment
 * just before the caret, drawn from the tag-to-filename menu items and the user variables. Each
 * edit stores the caret and fragment and restarts a timer. The tick filters suggestions by prefix
 * and opens a popup list, and choosing an entry splices its value over the fragment. A button
 * opens a context menu built from ItemsSource whose entries replace the whole text, plus an
 * optional Edit entry that calls EditTemplatesAction. _storedCaretIndex and _storedMatch are
 * shared by the text handler, the tick and the selection code, so selection relies on them still
 * describing the last edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.App.Features.TagToFilename.Helpers;
using Helium.App.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    public partial class AutoSuggestDropDown : UserControl
    {
        /// <summary>
        /// Tag value that marks the Edit entry in the context menu, so ContextMenu_Clicked can tell
        /// it apart from template entries.
        /// </summary>
        private const int EDIT_TEMPLATE_CMD = 303;
        /// <summary>
        /// Caret position captured at the last unblocked edit; it is the end of the fragment being
        /// completed and the reference point for the Left and Right keys in the list.
        /// </summary>
        private int _storedCaretIndex;
        /// <summary>
        /// Fragment being completed; its length decides how many characters before the stored caret
        /// a chosen suggestion overwrites.
        /// </summary>
        private string _storedMatch;
        /// <summary>
        /// Set while SelectSuggestion writes the text, so the resulting text change does not start
        /// another suggestion round or raise TextChanged.
        /// </summary>
        private bool _blockEvents;
        /// <summary>
        /// One-shot debounce timer: each edit restarts it, and its own tick stops it.
        /// </summary>
        private readonly DispatcherTimer _timer;
        
        public Action EditTemplatesAction { get; set; }

        public static readonly DependencyProperty UseValidationColorsProperty = DependencyProperty.Register(
            nameof(UseValidationColors),
            typeof(bool),
            typeof(AutoSuggestDropDown),
            new PropertyMetadata(false));

        public bool UseValidationColors
        {
            get => (bool)GetValue(UseValidationColorsProperty);
            set => SetValue(UseValidationColorsProperty, value);
        }

        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(
            nameof(IsValid),
            typeof(bool),
            typeof(AutoSuggestDropDown),
            new PropertyMetadata(false));

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(AutoSuggestDropDown),
            new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoSuggestDropDown));
        
        public event RoutedEventHandler TextChanged
        {
            add => AddHandler(TextChangedEvent, value);
            remove => RemoveHandler(TextChangedEvent, value);
        }

        void RaiseTextChangedEvent()
        {
            var newEvent = new RoutedEventArgs(TextChangedEvent);
            RaiseEvent(newEvent);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AutoSuggestDropDown), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Journal));
       
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty IsMonoSpaceProperty = DependencyProperty.Register("IsMonoSpace", typeof(bool), typeof(AutoSuggestDropDown), new FrameworkPropertyMetadata(SourceProperty_PropertyChanged));

        public bool IsMonoSpace
        {
            get => (bool)GetValue(IsMonoSpaceProperty);
            set => SetValue(IsMonoSpaceProperty, value);
        }

        /// <summary>
        /// Runs whenever IsMonoSpace changes; true puts Lucida Sans Typewriter on the inner text
        /// box, false swaps in a different FontFamily.
        /// </summary>
        private static void SourceProperty_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (AutoSuggestDropDown)dobj;
            if (e.NewValue is bool isMonoSpace)
            {
                ctrl.AutoSuggestBox.FontFamily = isMonoSpace ? new FontFamily("Lucida Sans Typewriter") : new FontFamily("");
            } 
        }

        private readonly List<SuggestionItem> _suggestions = new List<SuggestionItem>();

        public AutoSuggestDropDown()
        {
            InitializeComponent();
            SuggestionsLb.ItemsSource = _suggestions;
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(750)
            };
            _timer.Tick += Timer_Tick;

            // Replaces the list built by the field initializer: menu items sorted by Name, then
            // user variables appended in dictionary order, not sorted among them.
            _suggestions = TagToFilenameHelper.MenuItems.Select(x => new SuggestionItem
            {
                Name = x.Text,
                Value = x.Value
            }).OrderBy(x=>x.Name).ToList();

            var variables = new List<SuggestionItem>();
            if (HeliumGlobal.Instance.UserVariables.Keys.Any())
            {
                foreach (var key in HeliumGlobal.Instance.UserVariables.Keys)
                {
                    // For user variables, the key becomes the insertable Value and the
                    // dictionary's value becomes Name.
                    variables.Add(new SuggestionItem
                    {
                        Value = key,
                        Name = HeliumGlobal.Instance.UserVariables[key]
                    });
                }
            }

            _suggestions.AddRange(variables);

        }

        public int StoredCaretIndex => _storedCaretIndex;
        public int CaretIndex => AutoSuggestBox.CaretIndex;

        

        public void SetTemplate(string template)
        {
            // Collapses doubled underscores, the same form that context menu headers use.
            AutoSuggestBox.Text = string.IsNullOrEmpty(template) ? string.Empty : template.Replace("__", "_");
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if(_blockEvents) return;
            // Stopping here and starting again below means the lookup only fires 750 ms after the
            // last keystroke.
            if (_timer.IsEnabled)
                _timer.Stop();

            var ci = AutoSuggestBox.CaretIndex;
            _storedCaretIndex = ci;
            var index = General.AutoSuggestHelpers.PreviousIndexOf(AutoSuggestBox.Text, ci);

            string match;
            // When the helper returns a position above zero, the fragment is the text after it up
            // to the caret, lowercased and cut at its first space. For example, "a {art" with
            // caret 6 and a returned 2 gives "art". Otherwise, including a result of 0, the whole
            // text before the caret is used as typed.
            if (index > 0)
            {

                match = AutoSuggestBox.Text.Substring(index + 1, _storedCaretIndex - (index + 1)).ToLowerInvariant();
                index = match.IndexOf(' ');
                if (index > 0)
                {
                    match = match.Substring(0, index);
                }
            }
            else
            {
                match = _storedCaretIndex >= 0 ? AutoSuggestBox.Text.Substring(0, _storedCaretIndex) : AutoSuggestBox.Text;
            }

            // Raised before the early returns, so listeners see every unblocked edit, even ones
            // that start no lookup.
            RaiseTextChangedEvent();
            if (string.IsNullOrEmpty(match))
                return;
            // A bare opening brace or double brace gives no prefix to filter on, so no lookup is
            // scheduled.
            if (match == "{" || match == "{{")
                return;

            _storedMatch = match;
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();
            // StartsWith here is case-sensitive and culture-aware, so a lowercased fragment only
            // matches values that begin with the same lowercase text.
            var match = _suggestions.Where(x => x.Value.StartsWith(_storedMatch)).ToList();
            if (match.Count == 0)
                return;

            // Each pass sets the same state: the filtered list with its first entry selected, the
            // popup open and focus in the list, so Enter or a double-click can pick without a
            // further click.
            foreach (var si in match)
            {
                SuggestionsLb.ItemsSource = match;
                SuggestionsLb.SelectedIndex = 0;

                ResultsPopup.IsOpen = true;
                SuggestionsLb.Focus();
            }
        }

        void SelectSuggestion()
        {
            if (SuggestionsLb.SelectedItem == null) return;
            ResultsPopup.IsOpen = false;
            var current = AutoSuggestBox.Text;
            var suggestion = ((SuggestionItem)SuggestionsLb.SelectedItem).Value;

            // Keeps the text before the fragment, inserts the value, then appends everything after
            // the caret. For example, "x art y" with caret 5 and match "art" plus value "artist"
            // gives "x artist y", with the caret at 2 + 6 = 8.
            var final = current.Substring(0, _storedCaretIndex - _storedMatch.Length);
            final += $"{suggestion}{current[_storedCaretIndex..]}";
            _blockEvents = true;
            AutoSuggestBox.Text = final;
            AutoSuggestBox.CaretIndex = _storedCaretIndex - _storedMatch.Length + suggestion.Length;
            AutoSuggestBox.Focus();
            _blockEvents = false;

        }

        private void SuggestionsLb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectSuggestion();
        }

        private void SuggestionsLb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marked handled so the list does not also act on Enter.
                e.Handled = true;
                SelectSuggestion();
            }
        }

        private void SuggestionsLb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape, Left and Right all close the popup and return focus to the text box. Left
            // and Right also put the caret one step before or after the stored position, and
            // marking them handled keeps the list from moving its selection.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                ResultsPopup.IsOpen = false;
                AutoSuggestBox.Focus();
            }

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

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            // With no ItemsSource there is nothing to list, so the menu stays closed.
            if (ItemsSource != null)
                CtxMenu.IsOpen = true;

        }

        private void CtxMenu_Opening(object sender, RadRoutedEventArgs e)
        {

            if (CtxMenu == null) return;
            if (ItemsSource == null) return;

            // Rebuilt on every opening so changes to ItemsSource show up; null items and items
            // whose ToString is null or empty are skipped.
            var items = new List<RadMenuItem>();
            foreach (object x in ItemsSource)
            {
                if (x == null) continue;
                var value = x.ToString();
                if (string.IsNullOrEmpty(value)) continue;
                // Underscores are doubled in the header, and ContextMenu_Clicked turns them back
                // into single ones before writing the text.
                var item = new RadMenuItem { Header = value.Replace("_", "__") };
                item.Click += ContextMenu_Clicked;
                items.Add(item);
            }

            // The separator and Edit entry appear only when a handler is set, so clicking Edit
            // always has something to run.
            if (EditTemplatesAction != null)
            {
                items.Add(new RadMenuSeparatorItem());
                var menu = new RadMenuItem
                {
                    Header = "Edit",
                    Tag = EDIT_TEMPLATE_CMD
                };
                menu.Click += ContextMenu_Clicked;
                items.Add(menu);
            }

            CtxMenu.ItemsSource = items;
        }

        private void ContextMenu_Clicked(object sender, RadRoutedEventArgs e)
        {
            if (sender is not RadMenuItem mi) return;
            // The Tag check separates the Edit entry from template entries, which carry no int
            // tag.
            if (mi.Tag is int cmd && cmd == EDIT_TEMPLATE_CMD)
            {
                EditTemplatesAction?.Invoke();
                return;
            }
            
            // Replaces the whole text, not just a fragment; the change passes through
            // OnTextChanged, which raises TextChanged and may start a suggestion lookup.
            AutoSuggestBox.Text = mi.Header != null ? mi.Header.ToString().Replace("__", "_") : string.Empty;

        }
    }

    /// <summary>
    /// Value is what the lookup matches against and what gets inserted; Name holds the menu item's
    /// text or the user variable's value.
    /// </summary>
    public class SuggestionItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
