/*
 * Supplies group names for a grouping view. Items of type T are named by the caller's title
 * function, and anything else, including null, falls into a group called Unknown. A null title
 * function is rejected at construction.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Helium.App.Classes
{
    // See https://docs.telerik.com/devtools/wpf/controls/gridview/grouping/custom-grouping-expressions/known-limitations#grouping-directly-on-the-data-model
    public sealed class AdCdGroupDescription<T> : GroupDescription
    {
        private readonly Func<T, string> _titleFactory;

        public AdCdGroupDescription(Func<T, string> titleFactory)
        {
            _titleFactory = titleFactory ?? throw new ArgumentNullException(nameof(titleFactory));
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item is T song)
            {
                return this._titleFactory(song);
            }

            return "Unknown";
        }
    }
}
