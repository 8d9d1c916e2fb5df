// Stand-in for Microsoft.Xaml.Behaviors.Wpf: Behavior<T>, attached to one element and detached from
// it. Attach sets AssociatedObject and calls OnAttached; Detach calls OnDetaching and clears it.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// This stub derives straight from DependencyObject; the package's Behavior&lt;T&gt; derives
    /// from Behavior, which is an Animatable and so a Freezable.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject
        where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
            {
                return;
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }

            if (dependencyObject is not T target)
            {
                throw new InvalidOperationException($"The behavior can only be attached to a {typeof(T).Name}.");
            }

            AssociatedObject = target;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
