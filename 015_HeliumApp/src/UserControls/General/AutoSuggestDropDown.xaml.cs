/*
 * Provides two small helpers for tag-to-filename editing. CodesButtonViewModel exposes the shared
 * tag-to-filename menu items and a command that passes the chosen code to InvokerAction.
 * AutoSuggestHelpers.PreviousIndexOf searches backwards from a position for the nearest
 * word-delimiting character.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using Helium.App.Features.TagToFilename.Helpers;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Infrastructure.Commands;
using Telerik.Windows.Controls;
using MenuItem = Helium.App.Features.TagToFilename.Models.MenuItem;

namespace Helium.App.UserControls.General
{
    public sealed class CodesButtonViewModel : ViewModelBase
    {
        public Action<string> InvokerAction { get; set; }

        public CodesButtonViewModel()
        {
            VariableItems = TagToFilenameHelper.MenuItems;
            OnPropertyChanged(() => VariableItems);

            AddCodeCommand = new RelayCommand(x =>
            {
                // A non-string parameter throws InvalidCastException, while a null parameter is
                // passed through as null.
                InvokerAction?.Invoke((string)x);
            });
        }

        public ObservableCollection<MenuItem> VariableItems { get; set; }

        public RelayCommand AddCodeCommand { get; }
    }

    public static class AutoSuggestHelpers
    {
        public static int PreviousIndexOf(string s, int startIdx)
        {
            var witespaceChars = new List<char>() { ' ', '\\', '-', '.', '}', ')', ']', '(', '[', '/', '"' };
            // Scanning starts just before startIdx and stops before index 0, so a delimiter at the
            // very first character is not found. For example, with "a-b c" and startIdx 5, it
            // checks 'c' and then returns 3 for the space. startIdx must not exceed s.Length, or
            // indexing throws.
            for (int i = startIdx - 1; i > 0; i--)
            {
                if (witespaceChars.Contains(s[i]))
                    return i;
            }
            // No delimiter in the scanned range returns -1.
            return -1;
        }
    }
}
