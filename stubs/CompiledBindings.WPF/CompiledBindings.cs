// Stand-in for CompiledBindings.WPF: what the generated *_DataTemplate* classes of the desktop
// implement and call. The helper keeps one property-change subscription per source and hands the
// bindings object back while it is alive.
using System;
using System.ComponentModel;
using System.Windows;

namespace CompiledBindings.WPF
{
    /// <summary>Generated bindings of a data template: set up on the template's root, and torn down.</summary>
    public interface IGeneratedDataTemplate
    {
        void Initialize(FrameworkElement rootElement);

        void Cleanup(FrameworkElement rootElement);
    }

    public static class CompiledBindingsHelper
    {
        /// <summary>Moves the handler from the cached source to the new one; the cache then holds the new source.</summary>
        public static void SetPropertyChangedEventHandler(ref INotifyPropertyChanged cache, INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (ReferenceEquals(cache, source))
            {
                return;
            }

            if (cache != null)
            {
                cache.PropertyChanged -= handler;
            }

            cache = source;
            if (source != null)
            {
                source.PropertyChanged += handler;
            }
        }

        /// <summary>The bindings the weak reference holds; when they are gone, runs cleanup and gives null.</summary>
        public static T TryGetBindings<T>(ref WeakReference bindingsWeakRef, Action cleanup)
            where T : class
        {
            if (bindingsWeakRef?.Target is T bindings)
            {
                return bindings;
            }

            bindingsWeakRef = null;
            cleanup();
            return null;
        }
    }
}
