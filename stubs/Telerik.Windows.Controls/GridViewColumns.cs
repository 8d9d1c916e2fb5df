// Stand-in for Telerik UI for WPF: the RadGridView columns (GridViewColumn, GridViewBoundColumnBase,
// GridViewDataColumn, GridViewColumnCollection) built on WPF's DataGridColumn, and SortingState.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>A column width in pixels; converts to the DataGridLength the columns hold.</summary>
    public struct GridViewLength
    {
        /// <summary>
        /// This stub holds only a pixel width, while Telerik's GridViewLength can also be Auto, a
        /// star share or sized to the header or cells.
        /// </summary>
        public GridViewLength(double pixels)
        {
            Value = pixels;
        }

        public double Value { get; }

        public static implicit operator DataGridLength(GridViewLength length)
        {
            return new DataGridLength(length.Value);
        }
    }

    public enum SortingState
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>A grid column: a DataGridColumn with a unique name, visibility flag, cell templates and sorting state.</summary>
    [System.Windows.Markup.RuntimeNameProperty("Name")]
    public abstract class GridViewColumn : DataGridColumn
    {
        public static readonly DependencyProperty UniqueNameProperty = DependencyProperty.Register(
            nameof(UniqueName), typeof(string), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(GridViewColumn),
            new PropertyMetadata(true, (d, e) => ((GridViewColumn)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            nameof(CellTemplate), typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty CellEditTemplateProperty = DependencyProperty.Register(
            nameof(CellEditTemplate), typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterCellStyleProperty = DependencyProperty.Register(
            nameof(FooterCellStyle), typeof(Style), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            nameof(TextAlignment), typeof(TextAlignment), typeof(GridViewColumn), new PropertyMetadata(TextAlignment.Left));

        public static readonly DependencyProperty TagProperty = DependencyProperty.Register(
            nameof(Tag), typeof(object), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            nameof(Name), typeof(string), typeof(GridViewColumn), new PropertyMetadata(null));

        public string UniqueName
        {
            get { return (string)GetValue(UniqueNameProperty) ?? Name; }
            set { SetValue(UniqueNameProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public DataTemplate CellEditTemplate
        {
            get { return (DataTemplate)GetValue(CellEditTemplateProperty); }
            set { SetValue(CellEditTemplateProperty, value); }
        }

        public Style FooterCellStyle
        {
            get { return (Style)GetValue(FooterCellStyleProperty); }
            set { SetValue(FooterCellStyleProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        /// <summary>
        /// The column only stores this flag and never reads it. In Telerik, setting it makes the
        /// grid leave the sorting of this column to a Sorting event handler.
        /// </summary>
        public bool IsCustomSortingEnabled { get; set; }

        public TextTrimming TextTrimming { get; set; }

        /// <summary>
        /// Only stored, and nothing in the column reads it. Telerik's column uses it to show a
        /// tooltip with the full text when a cell's text is trimmed.
        /// </summary>
        public bool? ShowToolTipOnTrimmedText { get; set; }

        /// <summary>The column's sort state, kept in step with DataGridColumn.SortDirection.</summary>
        public SortingState SortingState
        {
            get
            {
                if (SortDirection == null)
                    return SortingState.None;
                return SortDirection == System.ComponentModel.ListSortDirection.Ascending ? SortingState.Ascending : SortingState.Descending;
            }
            set
            {
                SortDirection = value == SortingState.None
                    ? (System.ComponentModel.ListSortDirection?)null
                    : value == SortingState.Ascending ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending;
            }
        }

        /// <summary>The grid the column belongs to.</summary>
        public GridView.GridViewDataControl DataControl => DataGridOwner as GridView.GridViewDataControl;

        /// <summary>The property path the column shows, or null.</summary>
        internal virtual string MemberPath => SortMemberPath;

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return CellTemplate == null ? new TextBlock { TextAlignment = TextAlignment, TextTrimming = TextTrimming } : new ContentPresenter { ContentTemplate = CellTemplate, Content = dataItem };
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            DataTemplate template = CellEditTemplate ?? CellTemplate;
            return template == null ? new TextBox { TextAlignment = TextAlignment } : new ContentPresenter { ContentTemplate = template, Content = dataItem };
        }
    }

    /// <summary>A column bound to one member of the row item through DataMemberBinding.</summary>
    public abstract class GridViewBoundColumnBase : GridViewColumn
    {
        private Binding dataMemberBinding;

        public Binding DataMemberBinding
        {
            get { return dataMemberBinding; }
            set
            {
                dataMemberBinding = value;
                if (string.IsNullOrEmpty(SortMemberPath) && value?.Path != null)
                    SortMemberPath = value.Path.Path;
                // As in the real control, a bound column with no UniqueName of its own takes its binding's path.
                if (GetValue(UniqueNameProperty) == null && value?.Path != null)
                    UniqueName = value.Path.Path;
            }
        }

        internal override string MemberPath => DataMemberBinding?.Path?.Path ?? SortMemberPath;

        /// <summary>The name of the member the column is bound to.</summary>
        public string GetDataMemberName()
        {
            return MemberPath;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = base.GenerateElement(cell, dataItem);
            if (element is TextBlock text && DataMemberBinding != null)
                text.SetBinding(TextBlock.TextProperty, OneWay(DataMemberBinding));
            return element;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // As in the real control, a bound column without a CellEditTemplate edits in its default text box (a CellTemplate only shows).
            FrameworkElement element = CellEditTemplate == null && DataMemberBinding != null ? new TextBox { TextAlignment = TextAlignment } : base.GenerateEditingElement(cell, dataItem);
            if (element is TextBox box && DataMemberBinding != null)
                box.SetBinding(TextBox.TextProperty, DataMemberBinding);
            return element;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            if (editingElement is TextBox box)
            {
                box.SelectAll();
                return box.Text;
            }

            return null;
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            if (editingElement is TextBox box)
                box.Text = uneditedValue as string;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            if (editingElement is TextBox box)
                box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            return true;
        }

        private static Binding OneWay(Binding binding)
        {
            return new Binding
            {
                Path = binding.Path,
                Converter = binding.Converter,
                ConverterParameter = binding.ConverterParameter,
                StringFormat = binding.StringFormat,
                Mode = BindingMode.OneWay
            };
        }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    /// <summary>The grid's columns; each added column is added to the DataGrid underneath.</summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        /// <summary>The column with that UniqueName, or null.</summary>
        public GridViewColumn this[string uniqueName] => this.FirstOrDefault(c => c.UniqueName == uniqueName);
    }
}
