/*
 * Shows a modal list of disc lookup results and returns the raw result line the user picked. Each
 * input line is split into genre, id and title at its first two spaces, and the parsed matches are
 * deduplicated by id and bound to MatchLb. After the dialog is accepted, the selected row's id is
 * matched against the second field of the original lines to recover the full string. A row button
 * opens the web page for its id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Telerik.Windows.Data;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectFreeDbResultWindow.xaml
    /// </summary>
    public partial class SelectFreeDbResultWindow : ImBaseWindow
    {
        public SelectFreeDbResultWindow()
        {
            InitializeComponent();
        }

        private static List<FreeDbMatch> ParseMatches(List<string> items)
        {
            HashSet<string> ids = new HashSet<string>();
            List<FreeDbMatch> matches = [];

            foreach (var match in items)
            {
                var s = match;
                // Every line needs at least two spaces, because a missing space makes IndexOf
                // return -1 and Substring throw; for example "rock 1a2b3c Artist / Album" gives
                // Genre "rock", ID "1a2b3c" and Title "Artist / Album (1a2b3c)".
                var gen = s.Substring(0, s.IndexOf(" "));

                s = s.Substring(s.IndexOf(" ") + 1);
                var id = s.Substring(0, s.IndexOf(" "));

                s = s.Substring(s.IndexOf(" ") + 1);
                var title = s + " (" + id + ")";

                // The first line with a given id wins, and later duplicates are dropped.
                if (ids.Contains(id)) continue;

                var m = new FreeDbMatch
                {
                    Genre = gen,
                    ID = id,
                    Title = title
                };

                matches.Add(m);
                ids.Add(id);
            }

            return matches;
        }

        public static (string Item, bool Ok) SelectMatch(List<string> items)
        {
            var d = new SelectFreeDbResultWindow();
            var matches = ParseMatches(items);
            d.MatchLb.ItemsSource = matches;
            
            d.ShowDialog();
            if (d.DialogResult == true)
            {
                // The index is valid for matches because that list is the ItemsSource, so the rows
                // appear in the same order.
                var idx = d.MatchLb.SelectedIndex;
                if (idx < 0) return (string.Empty, false);

                var selId = matches[idx].ID;
                // Find returns the first line with that id, which is the same line ParseMatches
                // kept.
                var item = items.Find(s =>
                {
                    var rest = s.Substring(s.IndexOf(" ") + 1);
                    return rest.Substring(0, rest.IndexOf(" ")) == selId;
                });

                return (item, true);
            }

            return (string.Empty, false);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button b) return;
            // The cast expects the button's Tag to hold the id string.
            var id = (string)b.Tag;

            GeneralAppHelpers.OpenUrl("https://gnudb.org/cd/" + id);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
