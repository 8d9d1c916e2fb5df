/*
 * Shows the AlbumLabel of the HeliumAlbum in the root element's DataContext in one text block. It
 * updates the text when the album raises PropertyChanged for AlbumLabel or for all properties.
 * Initialize finds the text block and binds to the album, and the bindings are rebuilt whenever
 * the DataContext changes. There is no path from the view back to the album.
 */
#pragma warning disable 1591

namespace Helium.App {
    
    
    /// <summary>
    /// DataTemplate5
    /// </summary>
    internal class App_DataTemplate5 : CompiledBindings.WPF.IGeneratedDataTemplate {
        
        /// <summary>
        /// The text block is resolved in Initialize, and Update writes through _targetRoot, so
        /// Initialize must come first.
        /// </summary>
        private System.Windows.Controls.TextBlock textBlock7;
        
        private App_DataTemplate5_Bindings_rootElement Bindings_rootElement = new App_DataTemplate5_Bindings_rootElement();
        
        public void Initialize(System.Windows.FrameworkElement rootElement) {
            this.textBlock7 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock7")));
            // The handler is attached before the check, so an album assigned later still gets
            // bound; a non-album DataContext leaves the text block unbound.
            rootElement.DataContextChanged += this.rootElement_DataContextChanged;
            if ((rootElement.DataContext is Helium.Models.HeliumAlbum dataRoot)) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        public void Cleanup(System.Windows.FrameworkElement rootElement) {
            rootElement.DataContextChanged -= this.rootElement_DataContextChanged;
            this.Bindings_rootElement.Cleanup();
        }
        
        private void rootElement_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            // The old album's tracking is removed first, and a null or non-album value leaves the
            // previous label in place.
            this.Bindings_rootElement.Cleanup();
            if ((sender as System.Windows.FrameworkElement)!.DataContext is Helium.Models.HeliumAlbum dataRoot) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        /// <summary>
        /// Bindings_rootElement
        /// </summary>
        private class App_DataTemplate5_Bindings_rootElement {
            
            private App_DataTemplate5 _targetRoot;
            
            private Helium.Models.HeliumAlbum _dataRoot;
            
            private App_DataTemplate5_BindingsTrackings_rootElement _bindingsTrackings;
            
            public void Initialize(App_DataTemplate5 targetRoot, Helium.Models.HeliumAlbum dataRoot) {
                this._targetRoot = targetRoot;
                this._dataRoot = dataRoot;
                this._bindingsTrackings = new App_DataTemplate5_BindingsTrackings_rootElement(this);
                // The label is read once before listening begins, so the text is right even if the
                // album never raises PropertyChanged.
                this.Update();
                this._bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
            }
            
            public void Cleanup() {
                // _targetRoot is null before Initialize and after Cleanup, so a repeated call does
                // nothing.
                if ((this._targetRoot != null)) {
                    this._bindingsTrackings.Cleanup();
                    this._dataRoot = null;
                    this._targetRoot = null;
                }
            }
            
            public void Update() {
                global::Helium.Models.HeliumAlbum obj = this._dataRoot;
                this.Update0_AlbumLabel(obj);
            }
            
            private void Update0_AlbumLabel(global::Helium.Models.HeliumAlbum value) {
                this._targetRoot.textBlock7.Text = value.AlbumLabel;
            }
            
            /// <summary>
            /// BindingsTrackings_rootElement
            /// </summary>
            private class App_DataTemplate5_BindingsTrackings_rootElement {
                
                /// <summary>
                /// This is held weakly, so the album's PropertyChanged handler does not by itself
                /// keep the bindings object alive.
                /// </summary>
                private global::System.WeakReference _bindingsWeakRef;
                
                private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;
                
                public App_DataTemplate5_BindingsTrackings_rootElement(App_DataTemplate5_Bindings_rootElement bindings) {
                    this._bindingsWeakRef = new System.WeakReference(bindings);
                }
                
                public void Cleanup() {
                    // Passing null moves tracking off the current album through the helper that
                    // attached it.
                    this.SetPropertyChangedEventHandler0(null);
                }
                
                public void SetPropertyChangedEventHandler0(global::Helium.Models.HeliumAlbum value) {
                    global::CompiledBindings.WPF.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref this._propertyChangeSource0, value, this.OnPropertyChanged0);
                }
                
                private void OnPropertyChanged0(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
                    App_DataTemplate5_Bindings_rootElement bindings;
                    // A null result makes the handler return without touching the text block.
                    bindings = global::CompiledBindings.WPF.CompiledBindingsHelper.TryGetBindings<App_DataTemplate5_Bindings_rootElement>(ref this._bindingsWeakRef, this.Cleanup);
                    if ((bindings == null)) {
                        return;
                    }
                    global::Helium.Models.HeliumAlbum obj = ((global::Helium.Models.HeliumAlbum)(sender));
                    // A null or empty property name, meaning all properties changed, also re-reads
                    // the label.
                    if ((string.IsNullOrEmpty(e.PropertyName) || (e.PropertyName == "AlbumLabel"))) {
                        bindings.Update0_AlbumLabel(obj);
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591
