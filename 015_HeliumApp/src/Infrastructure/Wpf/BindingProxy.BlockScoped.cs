/*
 * Freezable that holds one object in its Data dependency property, so a resource can expose a
 * bound value to elements that cannot reach the same DataContext.
 */
using System.Windows;

namespace Helium.App.Infrastructure.Wpf {
    using System.Windows;
    public class BindingProxy : Freezable {


        public object Data {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));


        /// <summary>
        /// Freezable requires this factory so it can create clones and frozen copies.
        /// </summary>
        protected override Freezable CreateInstanceCore() => new BindingProxy();
    }
}
