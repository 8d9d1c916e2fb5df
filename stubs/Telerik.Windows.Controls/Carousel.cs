// Stand-in for Telerik UI for WPF: RadCarousel, RadCarouselPanel and CarouselItem (Telerik.Windows.Controls). A carousel
// is rendering: this is a plain stand-in - a selector showing its items in a row,
// with the panel settings the code sets held as values.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>A value at a fraction of the carousel path (scale, opacity or skew along the path).</summary>
    public class PathStop
    {
        public double PathFraction { get; set; }

        public double Value { get; set; }
    }

    public class PathStopCollection : ObservableCollection<PathStop>
    {
    }

    /// <summary>How the items' reflection is drawn.</summary>
    public class ReflectionSettings
    {
        public Visibility Visibility { get; set; } = Visibility.Collapsed;

        public double Opacity { get; set; }

        public double OffsetY { get; set; }

        public double HeightOffset { get; set; }
    }

    public class RadCarousel : Selector
    {
        public static readonly RoutedEvent SelectionChangingEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanging", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangingEventArgs>), typeof(RadCarousel));

        public RadCarousel()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(RadCarouselPanel)));
        }

        public event EventHandler<SelectionChangingEventArgs> SelectionChanging
        {
            add { AddHandler(SelectionChangingEvent, value); }
            remove { RemoveHandler(SelectionChangingEvent, value); }
        }

        public ReflectionSettings ReflectionSettings { get; } = new ReflectionSettings();

        /// <summary>The panel the items are laid out on.</summary>
        public Panel Panel => System.Linq.Enumerable.FirstOrDefault(this.ChildrenOfType<RadCarouselPanel>());

        public void BringDataItemIntoView(object dataItem)
        {
            (Panel as RadCarouselPanel)?.BringDataItemIntoView(dataItem);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            var changing = new SelectionChangingEventArgs(SelectionChangingEvent, e.RemovedItems, e.AddedItems);
            RaiseEvent(changing);
            base.OnSelectionChanged(e);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CarouselItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CarouselItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = (CarouselItem)element;
            container.Item = item;
            container.ItemTemplate = ItemTemplate;
        }
    }

    /// <summary>Lays the carousel items in a row; the item brought into view becomes the top container.</summary>
    public class RadCarouselPanel : StackPanel
    {
        public RadCarouselPanel()
        {
            Orientation = Orientation.Horizontal;
        }

        public UIElement TopContainer { get; private set; }

        public int ItemsPerPage { get; set; }

        public Thickness PathPadding { get; set; }

        public bool IsScalingEnabled { get; set; }

        public bool IsSkewAngleYEnabled { get; set; }

        public PathStopCollection ScaleStops { get; set; } = new PathStopCollection();

        public PathStopCollection OpacityStops { get; set; } = new PathStopCollection();

        public PathStopCollection SkewAngleYStops { get; set; } = new PathStopCollection();

        public Duration ItemsMovementAnimationDuration { get; set; }

        public void BringDataItemIntoView(object dataItem)
        {
            var owner = ItemsControl.GetItemsOwner(this);
            if (owner?.ItemContainerGenerator.ContainerFromItem(dataItem) is FrameworkElement container)
            {
                TopContainer = container;
                container.BringIntoView();
            }
        }
    }

    /// <summary>A carousel container: a row item (Item is the data item) that shows Item through the carousel's ItemTemplate.</summary>
    public class CarouselItem : RadRowItem
    {
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselItem), new PropertyMetadata(null));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        private static readonly ControlTemplate ItemTemplateOfContainer = CreateTemplate();

        public CarouselItem()
        {
            // Set locally so that it wins over the DataGridRow theme style's template.
            Template = ItemTemplateOfContainer;
        }

        private static ControlTemplate CreateTemplate()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ItemProperty));
            presenter.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ItemTemplateProperty));
            var template = new ControlTemplate(typeof(CarouselItem)) { VisualTree = presenter };
            template.Seal();
            return template;
        }
    }
}
