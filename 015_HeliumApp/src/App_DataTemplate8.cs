/*
 * Connects a data template for artist items and keeps it current as the artist changes. On each
 * HeliumArtist context, the bindings object sets the Visibility of two TextBlocks by passing
 * BornName and CountryStringWithArtistGroup through StringToVisibilityConverter. A tracking object
 * then subscribes to the artist's PropertyChanged and re-runs only the updater that matches the
 * changed property. A DataContext change or Cleanup detaches that subscription before the
 * references are dropped.
 */
namespace Helium.App {
    
    
    /// <summary>
    /// App_DataTemplate8
    /// </summary>
    internal class App_DataTemplate8 : global::CompiledBindings.WPF.IGeneratedDataTemplate {
        
        private global::System.Windows.Controls.TextBlock textBlock11;
        
        private global::System.Windows.Controls.TextBlock textBlock12;

        public global::System.Windows.Data.IValueConverter StringToVisibilityConverter { get; set; }

        public void Initialize(global::System.Windows.FrameworkElement rootElement) {
            this.textBlock11 = ((global::System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock11")));
            this.textBlock12 = ((global::System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock12")));
            rootElement.DataContextChanged += this.rootElement_DataContextChanged;
            if ((rootElement.DataContext is global::Helium.App.Models.Types.HeliumArtist dataRoot)) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        public void Cleanup(global::System.Windows.FrameworkElement rootElement) {
            rootElement.DataContextChanged -= this.rootElement_DataContextChanged;
            this.Bindings_rootElement.Cleanup();
        }
        
        private void rootElement_DataContextChanged(object sender, global::System.Windows.DependencyPropertyChangedEventArgs e) {
            this.Bindings_rootElement.Cleanup();
            if ((((global::System.Windows.FrameworkElement)(sender)).DataContext is global::Helium.App.Models.Types.HeliumArtist dataRoot)) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        private App_DataTemplate8_Bindings_rootElement Bindings_rootElement = new App_DataTemplate8_Bindings_rootElement();
        
        private class App_DataTemplate8_Bindings_rootElement {
            
            private global::Helium.App.App_DataTemplate8 _targetRoot;
            
            private global::Helium.App.Models.Types.HeliumArtist _dataRoot;
            
            /// <summary>
            /// A new tracking object is created on every Initialize, and each one holds its own
            /// subscription.
            /// </summary>
            private App_DataTemplate8_BindingsTrackings_rootElement _bindingsTrackings;

            public void Initialize(global::Helium.App.App_DataTemplate8 targetRoot, global::Helium.App.Models.Types.HeliumArtist dataRoot) {
                this._targetRoot = targetRoot;
                this._dataRoot = dataRoot;
                this._bindingsTrackings = new App_DataTemplate8_BindingsTrackings_rootElement(this);
                // The elements are written before the subscription is attached, so the first
                // values come from this call and later ones from change notifications.
                this.Update();
                this._bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
            }
            
            public void Cleanup() {
                if ((this._targetRoot != null)) {
                    // Detaching from the artist comes before the references are nulled, so the old
                    // artist stops calling back into bindings that are being discarded.
                    this._bindingsTrackings.Cleanup();
                    this._dataRoot = null;
                    this._targetRoot = null;
                }
            }
            
            public void Update() {
                global::Helium.App.Models.Types.HeliumArtist value = this._dataRoot;
                this.Update0(value);
            }
            
            /// <summary>
            /// Takes the artist as a parameter so the change handler can pass the sender, while
            /// Update passes the stored root.
            /// </summary>
            private void Update0(global::Helium.App.Models.Types.HeliumArtist value) {
                this.Update0_BornName(value);
                this.Update0_CountryStringWithArtistGroup(value);
            }
            
            private void Update0_BornName(global::Helium.App.Models.Types.HeliumArtist value) {
                // A null StringToVisibilityConverter throws here. The converter's result is cast,
                // so it has to return a Visibility.
                this._targetRoot.textBlock11.Visibility = ((global::System.Windows.Visibility)(this._targetRoot.StringToVisibilityConverter.Convert(value.BornName, typeof(global::System.Windows.Visibility), null, null)));
            }
            
            private void Update0_CountryStringWithArtistGroup(global::Helium.App.Models.Types.HeliumArtist value) {
                this._targetRoot.textBlock12.Visibility = ((global::System.Windows.Visibility)(this._targetRoot.StringToVisibilityConverter.Convert(value.CountryStringWithArtistGroup, typeof(global::System.Windows.Visibility), null, null)));
            }
            
            private class App_DataTemplate8_BindingsTrackings_rootElement {
                
                /// <summary>
                /// Only a weak reference is kept, so the artist's event, which holds this tracking
                /// object, does not by itself keep the bindings alive.
                /// </summary>
                private System.WeakReference _bindingsWeakRef;
                
                private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;

                public App_DataTemplate8_BindingsTrackings_rootElement(App_DataTemplate8_Bindings_rootElement bindings) {
                    this._bindingsWeakRef = new System.WeakReference(bindings);
                }
                
                public void Cleanup() {
                    this.SetPropertyChangedEventHandler0(null);
                }
                
                public void SetPropertyChangedEventHandler0(global::Helium.App.Models.Types.HeliumArtist value) {
                    // The tracked source is passed by ref so the helper can replace it with the
                    // new value. Cleanup routes null through here.
                    global::CompiledBindings.WPF.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref this._propertyChangeSource0, value, this.OnPropertyChanged0);
                }
                
                private void OnPropertyChanged0(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
                    // If the bindings are no longer reachable, this yields null and the handler
                    // returns without updating. The helper is also given Cleanup to run in that
                    // case.
                    App_DataTemplate8_Bindings_rootElement bindings = global::CompiledBindings.WPF.CompiledBindingsHelper.TryGetBindings<App_DataTemplate8_Bindings_rootElement>(ref this._bindingsWeakRef, this.Cleanup);
                    if ((bindings == null)) {
                        return;
                    }
                    // The sender is cast directly, because this handler is only subscribed to
                    // HeliumArtist sources.
                    global::Helium.App.Models.Types.HeliumArtist target1 = ((global::Helium.App.Models.Types.HeliumArtist)(sender));
                    string target2 = e.PropertyName;
                    // Null or empty means every property may have changed, so both TextBlocks
                    // refresh. For example, "BornName" updates only textBlock11, and any other
                    // name is ignored.
                    switch (target2) {
                        case null:
                        case "":
                            bindings.Update0(target1);
                            break;
                        case "BornName":
                            bindings.Update0_BornName(target1);
                            break;
                        case "CountryStringWithArtistGroup":
                            bindings.Update0_CountryStringWithArtistGroup(target1);
                            break;
                    }
                }
            }
        }
    }
}
