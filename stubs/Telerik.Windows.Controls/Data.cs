// Stand-in for Telerik UI for WPF: the data descriptors of RadGridView (Telerik.Windows.Data and
// Telerik.Windows.Controls.GridView) - grouping, filtering and sorting descriptions the grid turns into the
// grouping, filter and sort of its WPF collection view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Data
{
    public interface IGroupDescriptor
    {
        ListSortDirection SortDirection { get; set; }
    }

    public abstract class GroupDescriptorBase : IGroupDescriptor
    {
        public ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Only held here and never read, whereas Telerik shows it as the descriptor's caption in
        /// the grid's grouping panel.
        /// </summary>
        public object DisplayContent { get; set; }

        /// <summary>The WPF group description that groups the view as this descriptor says.</summary>
        internal abstract GroupDescription CreateGroupDescription();
    }

    /// <summary>Groups by the value of one property (Member).</summary>
    public class GroupDescriptor : GroupDescriptorBase
    {
        public string Member { get; set; }

        internal override GroupDescription CreateGroupDescription()
        {
            // SortDirection is not applied here, so groups come in the order their first items
            // appear, while Telerik's grid orders these groups by key in that direction.
            return new PropertyGroupDescription(Member);
        }
    }

    /// <summary>Groups by a key computed from each item, groups ordered by a key computed from each group.</summary>
    public class GroupDescriptor<TElement, TKey, TSortingKey> : GroupDescriptorBase
    {
        public Expression<Func<TElement, TKey>> GroupingExpression { get; set; }

        public Expression<Func<IGrouping<TKey, TElement>, TSortingKey>> GroupSortingExpression { get; set; }

        internal override GroupDescription CreateGroupDescription()
        {
            return new ExpressionGroupDescription(this);
        }

        private sealed class ExpressionGroupDescription : GroupDescription
        {
            private readonly Func<TElement, TKey> key;

            public ExpressionGroupDescription(GroupDescriptor<TElement, TKey, TSortingKey> descriptor)
            {
                key = descriptor.GroupingExpression.Compile();
                // Without a GroupSortingExpression, SortDirection is ignored and groups keep the
                // order of their first items, whereas Telerik sorts them by key.
                if (descriptor.GroupSortingExpression != null)
                {
                    Func<IGrouping<TKey, TElement>, TSortingKey> sortKey = descriptor.GroupSortingExpression.Compile();
                    CustomSort = new GroupComparer(sortKey, descriptor.SortDirection);
                }
            }

            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {
                return item is TElement element ? key(element) : null;
            }

            private sealed class GroupComparer : IComparer
            {
                private readonly Func<IGrouping<TKey, TElement>, TSortingKey> sortKey;
                private readonly int sign;

                public GroupComparer(Func<IGrouping<TKey, TElement>, TSortingKey> sortKey, ListSortDirection direction)
                {
                    this.sortKey = sortKey;
                    sign = direction == ListSortDirection.Descending ? -1 : 1;
                }

                public int Compare(object x, object y)
                {
                    return sign * Comparer<TSortingKey>.Default.Compare(KeyOf(x), KeyOf(y));
                }

                private TSortingKey KeyOf(object group)
                {
                    var viewGroup = (CollectionViewGroup)group;
                    return sortKey(new Grouping((TKey)viewGroup.Name, viewGroup.Items.OfType<TElement>()));
                }
            }

            private sealed class Grouping : IGrouping<TKey, TElement>
            {
                private readonly IEnumerable<TElement> items;

                public Grouping(TKey key, IEnumerable<TElement> items)
                {
                    Key = key;
                    this.items = items;
                }

                public TKey Key { get; }

                public IEnumerator<TElement> GetEnumerator() => items.GetEnumerator();

                IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
            }
        }
    }

    public class GroupDescriptorCollection : ObservableCollection<IGroupDescriptor>
    {
    }

    public enum FilterOperator
    {
        IsEqualTo,
        IsNotEqualTo,
        Contains,
        DoesNotContain,
        StartsWith,
        EndsWith,
        IsLessThan,
        IsLessThanOrEqualTo,
        IsGreaterThan,
        IsGreaterThanOrEqualTo
    }

    public interface IFilterDescriptor
    {
        bool Matches(object item);
    }

    /// <summary>Keeps the items whose Member compares to Value as Operator says.</summary>
    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor()
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object value)
        {
            Member = member;
            Operator = filterOperator;
            Value = value;
        }

        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public bool Matches(object item)
        {
            object actual = MemberValue.Of(item, Member);
            StringComparison comparison = StringComparison.OrdinalIgnoreCase;
            string actualText = Convert.ToString(actual, CultureInfo.CurrentCulture) ?? string.Empty;
            string valueText = Convert.ToString(Value, CultureInfo.CurrentCulture) ?? string.Empty;
            switch (Operator)
            {
                case FilterOperator.IsEqualTo:
                    return string.Equals(actualText, valueText, comparison);
                case FilterOperator.IsNotEqualTo:
                    return !string.Equals(actualText, valueText, comparison);
                case FilterOperator.Contains:
                    return actualText.IndexOf(valueText, comparison) >= 0;
                case FilterOperator.DoesNotContain:
                    return actualText.IndexOf(valueText, comparison) < 0;
                case FilterOperator.StartsWith:
                    return actualText.StartsWith(valueText, comparison);
                case FilterOperator.EndsWith:
                    return actualText.EndsWith(valueText, comparison);
                default:
                    int order = CompareValues(actual, Value);
                    switch (Operator)
                    {
                        case FilterOperator.IsLessThan:
                            return order < 0;
                        case FilterOperator.IsLessThanOrEqualTo:
                            return order <= 0;
                        case FilterOperator.IsGreaterThan:
                            return order > 0;
                        default:
                            return order >= 0;
                    }
            }
        }

        private static int CompareValues(object actual, object value)
        {
            if (actual is IComparable comparable && value != null)
            {
                try
                {
                    return comparable.CompareTo(Convert.ChangeType(value, actual.GetType(), CultureInfo.CurrentCulture));
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException)
                {
                }
            }

            return string.Compare(Convert.ToString(actual, CultureInfo.CurrentCulture), Convert.ToString(value, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }
    }

    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
    }

    public interface ISortDescriptor
    {
        ListSortDirection SortDirection { get; set; }
    }

    public class SortDescriptorCollection : ObservableCollection<ISortDescriptor>
    {
    }

    /// <summary>Reads a (dotted) property path of an item.</summary>
    internal static class MemberValue
    {
        public static object Of(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
                return item;
            object current = item;
            foreach (string part in path.Split('.'))
            {
                if (current == null)
                    return null;
                PropertyInfo property = current.GetType().GetProperty(part);
                if (property == null)
                    return null;
                current = property.GetValue(current);
            }

            return current;
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using Telerik.Windows.Data;

    /// <summary>Groups by the member a column shows.</summary>
    public class ColumnGroupDescriptor : GroupDescriptorBase
    {
        public GridViewColumn Column { get; set; }

        internal override GroupDescription CreateGroupDescription()
        {
            return new PropertyGroupDescription(Column?.MemberPath);
        }
    }

    /// <summary>Sorts by the member a column shows.</summary>
    public class ColumnSortDescriptor : ISortDescriptor
    {
        public GridViewColumn Column { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }
}
