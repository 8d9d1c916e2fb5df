// Stand-in for Telerik UI for WPF: the drag-and-drop manager and payloads (Telerik.Windows.DragDrop, .DragDrop.Behaviors).
// It starts a WPF drag (System.Windows.DragDrop.DoDragDrop) when the mouse is dragged over an element that has a
// DragInitialize handler, and passes WPF's GiveFeedback, DragOver and Drop on with its own args.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public class DragInitializeEventArgs : RadRoutedEventArgs
    {
        public DragInitializeEventArgs(RoutedEvent routedEvent, object source, Point relativeStartPoint) : base(routedEvent, source)
        {
            RelativeStartPoint = relativeStartPoint;
        }

        /// <summary>What is dragged (a data object); no data, no drag.</summary>
        public object Data { get; set; }

        /// <summary>
        /// DragVisual and DragVisualOffset are only held here, so no visual follows the cursor,
        /// whereas Telerik shows DragVisual during the drag.
        /// </summary>
        public object DragVisual { get; set; }

        public Point DragVisualOffset { get; set; }

        public DragDropEffects AllowedEffects { get; set; } = DragDropEffects.All;

        public Point RelativeStartPoint { get; }

        public bool Cancel { get; set; }
    }

    public class GiveFeedbackEventArgs : RadRoutedEventArgs
    {
        private readonly System.Windows.GiveFeedbackEventArgs inner;

        public GiveFeedbackEventArgs(RoutedEvent routedEvent, object source, System.Windows.GiveFeedbackEventArgs inner) : base(routedEvent, source)
        {
            this.inner = inner;
        }

        public DragDropEffects Effects => inner.Effects;

        /// <summary>Shows this cursor for the rest of the feedback step instead of the default one.</summary>
        public void SetCursor(Cursor cursor)
        {
            inner.UseDefaultCursors = false;
            Mouse.SetCursor(cursor);
        }
    }

    public class DragEventArgs : RadRoutedEventArgs
    {
        private readonly System.Windows.DragEventArgs inner;

        public DragEventArgs(RoutedEvent routedEvent, object source, System.Windows.DragEventArgs inner) : base(routedEvent, source)
        {
            this.inner = inner;
        }

        public object Data => inner.Data;

        public DragDropEffects AllowedEffects => inner.AllowedEffects;

        public DragDropEffects Effects
        {
            get { return inner.Effects; }
            set { inner.Effects = value; }
        }
    }

    public class DragDropCompletedEventArgs : RadRoutedEventArgs
    {
        public DragDropCompletedEventArgs(RoutedEvent routedEvent, object source, DragDropEffects effects, object data) : base(routedEvent, source)
        {
            Effects = effects;
            Data = data;
        }

        public DragDropEffects Effects { get; }

        public object Data { get; }
    }

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    /// <summary>Registers drag handlers on elements and runs the drag for them.</summary>
    public static class DragDropManager
    {
        public static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent(
            "DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent GiveFeedbackEvent = EventManager.RegisterRoutedEvent(
            "GiveFeedback", RoutingStrategy.Bubble, typeof(GiveFeedbackEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragOverEvent = EventManager.RegisterRoutedEvent(
            "DragOver", RoutingStrategy.Bubble, typeof(DragEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DropEvent = EventManager.RegisterRoutedEvent(
            "Drop", RoutingStrategy.Bubble, typeof(DragEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragDropCompletedEvent = EventManager.RegisterRoutedEvent(
            "DragDropCompleted", RoutingStrategy.Bubble, typeof(DragDropCompletedEventHandler), typeof(DragDropManager));

        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached(
            "AllowDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(true));

        /// <summary>
        /// Only held here and never read, so it does not change when a drag may start, while in
        /// Telerik it lets drags start from elements that capture the mouse.
        /// </summary>
        public static readonly DependencyProperty AllowCapturedDragProperty = DependencyProperty.RegisterAttached(
            "AllowCapturedDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        private static readonly DependencyProperty IsSourceHookedProperty = DependencyProperty.RegisterAttached(
            "IsSourceHooked", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        private static readonly DependencyProperty IsTargetHookedProperty = DependencyProperty.RegisterAttached(
            "IsTargetHooked", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));
        private static Point? dragStart;
        private static UIElement dragSource;
        private static DependencyObject pressedElement;

        public static bool GetAllowDrag(DependencyObject element) => (bool)element.GetValue(AllowDragProperty);

        public static void SetAllowDrag(DependencyObject element, bool value) => element.SetValue(AllowDragProperty, value);

        public static bool GetAllowCapturedDrag(DependencyObject element) => (bool)element.GetValue(AllowCapturedDragProperty);

        public static void SetAllowCapturedDrag(DependencyObject element, bool value) => element.SetValue(AllowCapturedDragProperty, value);

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            if (element is UIElement source)
            {
                source.AddHandler(DragInitializeEvent, handler);
                if (!(bool)source.GetValue(IsSourceHookedProperty))
                {
                    source.SetValue(IsSourceHookedProperty, true);
                    source.PreviewMouseLeftButtonDown += OnSourceMouseDown;
                    source.PreviewMouseMove += OnSourceMouseMove;
                    source.GiveFeedback += OnSourceGiveFeedback;
                }
            }
        }

        public static void RemoveDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(DragInitializeEvent, handler);
        }

        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
        {
            (element as UIElement)?.AddHandler(GiveFeedbackEvent, handler);
        }

        public static void RemoveGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(GiveFeedbackEvent, handler);
        }

        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler)
        {
            AddTarget(element)?.AddHandler(DragOverEvent, handler);
        }

        public static void RemoveDragOverHandler(DependencyObject element, DragEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(DragOverEvent, handler);
        }

        public static void AddDropHandler(DependencyObject element, DragEventHandler handler)
        {
            AddTarget(element)?.AddHandler(DropEvent, handler);
        }

        public static void RemoveDropHandler(DependencyObject element, DragEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(DropEvent, handler);
        }

        public static void AddDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler)
        {
            (element as UIElement)?.AddHandler(DragDropCompletedEvent, handler);
        }

        public static void RemoveDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(DragDropCompletedEvent, handler);
        }

        private static UIElement AddTarget(DependencyObject element)
        {
            if (!(element is UIElement target))
                return null;
            target.AllowDrop = true;
            if (!(bool)target.GetValue(IsTargetHookedProperty))
            {
                target.SetValue(IsTargetHookedProperty, true);
                target.DragOver += (s, e) => PassOn(target, DragOverEvent, e);
                target.Drop += (s, e) => PassOn(target, DropEvent, e);
            }

            return target;
        }

        private static void PassOn(UIElement target, RoutedEvent routedEvent, System.Windows.DragEventArgs e)
        {
            var args = new DragEventArgs(routedEvent, e.OriginalSource, e);
            (e.OriginalSource as UIElement ?? target).RaiseEvent(args);
            if (args.Handled)
                e.Handled = true;
        }

        private static void OnSourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            dragSource = (UIElement)sender;
            pressedElement = e.OriginalSource as DependencyObject;
            dragStart = e.GetPosition(dragSource);
        }

        private static void OnSourceMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart == null || sender != dragSource || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector moved = e.GetPosition(dragSource) - dragStart.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            Point start = dragStart.Value;
            dragStart = null;
            if (!GetAllowDrag(dragSource))
                return;
            var init = new DragInitializeEventArgs(DragInitializeEvent, pressedElement, start);
            (pressedElement as UIElement ?? dragSource).RaiseEvent(init);
            if (init.Cancel || init.Handled || init.Data == null)
                return;

            DragDropEffects effects = System.Windows.DragDrop.DoDragDrop(dragSource, init.Data, init.AllowedEffects);
            dragSource.RaiseEvent(new DragDropCompletedEventArgs(DragDropCompletedEvent, dragSource, effects, init.Data));
        }

        private static void OnSourceGiveFeedback(object sender, System.Windows.GiveFeedbackEventArgs e)
        {
            var args = new GiveFeedbackEventArgs(GiveFeedbackEvent, sender, e);
            ((UIElement)sender).RaiseEvent(args);
            if (args.Handled)
                e.Handled = true;
        }
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    /// <summary>What a drag carries: data by format.</summary>
    public interface IDragPayload : IDataObject
    {
    }
}

namespace Telerik.Windows.DragDrop
{
    using Telerik.Windows.DragDrop.Behaviors;

    /// <summary>Makes and reads the data a drag carries.</summary>
    public static class DragDropPayloadManager
    {
        /// <summary>A WPF DataObject (which is sealed) behind the payload interface.</summary>
        private sealed class Payload : IDragPayload
        {
            private readonly DataObject data = new DataObject();

            public object GetData(string format) => data.GetData(format);

            public object GetData(Type format) => data.GetData(format);

            public object GetData(string format, bool autoConvert) => data.GetData(format, autoConvert);

            public bool GetDataPresent(string format) => data.GetDataPresent(format);

            public bool GetDataPresent(Type format) => data.GetDataPresent(format);

            public bool GetDataPresent(string format, bool autoConvert) => data.GetDataPresent(format, autoConvert);

            public string[] GetFormats() => data.GetFormats();

            public string[] GetFormats(bool autoConvert) => data.GetFormats(autoConvert);

            public void SetData(object value) => data.SetData(value);

            public void SetData(string format, object value) => data.SetData(format, value);

            public void SetData(Type format, object value) => data.SetData(format, value);

            public void SetData(string format, object value, bool autoConvert) => data.SetData(format, value, autoConvert);
        }

        /// <summary>An empty payload to fill with SetData.</summary>
        public static IDragPayload GeneratePayload(object dataConverter)
        {
            // dataConverter is ignored, so GetData returns only what was set with SetData and none
            // of the converted formats Telerik's data converter would add.
            return new Payload();
        }

        /// <summary>The data of the given format in a drag's data, or null.</summary>
        public static object GetDataFromObject(object draggedData, string format)
        {
            var data = draggedData as IDataObject;
            return data != null && data.GetDataPresent(format) ? data.GetData(format) : null;
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>Where a dragged item lands relative to the item under the mouse.</summary>
    public enum DropPosition
    {
        Before,
        Inside,
        After
    }
}
