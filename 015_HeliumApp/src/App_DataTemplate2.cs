/*
 * Connects a data template for album items to its visual elements. Initialize finds the named
 * Grid, RowDefinition and CheckBox in the template root and subscribes to DataContext changes.
 * Whenever the context is a HeliumAlbum, it hands itself to a nested bindings object, which writes
 * the values. Those values come from static StyleHelper settings rather than from the album. No
 * property-change tracking is set up, so the elements refresh only when the bindings are
 * initialized again.
 */
namespace Helium.App {
    
    
    /// <summary>
    /// App_DataTemplate2
    /// </summary>
    internal class App_DataTemplate2 : global::CompiledBindings.WPF.IGeneratedDataTemplate {
        
        private global::System.Windows.Controls.Grid grid1;
        
        private global::System.Windows.Controls.RowDefinition rowDefinition1;
        
        private global::System.Windows.Controls.CheckBox checkBox1;

        public global::System.Windows.Data.IValueConverter BooleanToVisibilityConverter { get; set; }

        /// <summary>
        /// The bindings read the fields assigned here, so this must run first. If a name is missing
        /// from the template, FindName yields null and Update fails with a NullReferenceException.
        /// </summary>
        public void Initialize(global::System.Windows.FrameworkElement rootElement) {
            this.grid1 = ((global::System.Windows.Controls.Grid)(rootElement.FindName("grid1")));
            this.rowDefinition1 = ((global::System.Windows.Controls.RowDefinition)(rootElement.FindName("rowDefinition1")));
            this.checkBox1 = ((global::System.Windows.Controls.CheckBox)(rootElement.FindName("checkBox1")));
            // The handler is subscribed before the current context is checked, so a context that
            // is null or not an album now is still picked up once a HeliumAlbum is assigned later.
            rootElement.DataContextChanged += this.rootElement_DataContextChanged;
            if ((rootElement.DataContext is global::Helium.Models.HeliumAlbum dataRoot)) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        /// <summary>
        /// Reverses Initialize and should get the same root element, otherwise the handler stays
        /// attached to the original root.
        /// </summary>
        public void Cleanup(global::System.Windows.FrameworkElement rootElement) {
            rootElement.DataContextChanged -= this.rootElement_DataContextChanged;
            this.Bindings_rootElement.Cleanup();
        }
        
        private void rootElement_DataContextChanged(object sender, global::System.Windows.DependencyPropertyChangedEventArgs e) {
            // Clearing first means a new context that is not a HeliumAlbum leaves the bindings
            // empty instead of still holding the previous album.
            this.Bindings_rootElement.Cleanup();
            if ((((global::System.Windows.FrameworkElement)(sender)).DataContext is global::Helium.Models.HeliumAlbum dataRoot)) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        /// <summary>
        /// A single instance is reused across every context change, so Initialize and Cleanup
        /// alternate on it.
        /// </summary>
        private App_DataTemplate2_Bindings_rootElement Bindings_rootElement = new App_DataTemplate2_Bindings_rootElement();
        
        private class App_DataTemplate2_Bindings_rootElement {
            
            private global::Helium.App.App_DataTemplate2 _targetRoot;
            
            private global::Helium.Models.HeliumAlbum _dataRoot;

            public void Initialize(global::Helium.App.App_DataTemplate2 targetRoot, global::Helium.Models.HeliumAlbum dataRoot) {
                this._targetRoot = targetRoot;
                this._dataRoot = dataRoot;
                this.Update();
            }
            
            public void Cleanup() {
                // A null target means the bindings were never initialized or were already cleared,
                // so repeated Cleanup calls do nothing.
                if ((this._targetRoot != null)) {
                    this._dataRoot = null;
                    this._targetRoot = null;
                }
            }
            
            public void Update() {
                this._targetRoot.grid1.Width = (double)global::Helium.App.Helpers.StyleHelper.ThumbnailWidth;
                this._targetRoot.rowDefinition1.Height = global::Helium.App.Helpers.StyleHelper.ThumbnailHeigtAlbumsGd;
                // BooleanToVisibilityConverter must be assigned before Initialize meets an album,
                // otherwise this throws. The result is cast, so the converter has to return a
                // Visibility.
                this._targetRoot.checkBox1.Visibility = ((global::System.Windows.Visibility)(this._targetRoot.BooleanToVisibilityConverter.Convert(global::Helium.App.Helpers.StyleHelper.EnableMultiSelect, typeof(global::System.Windows.Visibility), null, null)));
            }
        }
    }
}
