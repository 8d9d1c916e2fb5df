/*
 * Fills one album item view from a HeliumAlbum and keeps its selection check box in step with that
 * album. Initialize looks up the named controls and hands the album in the root element's
 * DataContext to a nested bindings object. That object pushes every displayed value once and then
 * listens for changes. Only IsSelected flows both ways, with a flag stopping the check box and the
 * album from feeding each other. A DataContext change tears the bindings down and rebuilds them
 * for the new album, and Cleanup detaches everything.
 */
#pragma warning disable 1591

namespace Helium.App {
    
    
    /// <summary>
    /// DataTemplate3
    /// </summary>
    internal class App_DataTemplate3 : CompiledBindings.WPF.IGeneratedDataTemplate {
        
        /// <summary>
        /// These control references are resolved by name in Initialize, and the nested bindings
        /// class reads them through its _targetRoot, so Initialize must run before any binding
        /// update.
        /// </summary>
        private System.Windows.Controls.Grid grid1;
        
        private System.Windows.Controls.RowDefinition rowDefinition1;
        
        private System.Windows.Controls.CheckBox checkBox1;
        
        private System.Windows.Controls.TextBlock textBlock1;
        
        private System.Windows.Controls.TextBlock textBlock2;
        
        private System.Windows.Controls.TextBlock textBlock3;
        
        private System.Windows.Controls.Image image1;
        
        private System.Windows.Controls.Image image2;
        
        private App_DataTemplate3_Bindings_rootElement Bindings_rootElement = new App_DataTemplate3_Bindings_rootElement();
        
        /// <summary>
        /// Update calls the three converters without a null check, so they must be assigned before
        /// Initialize meets an album in the DataContext, or Update throws a NullReferenceException.
        /// </summary>
        public System.Windows.Data.IValueConverter BooleanToVisibilityConverter {
            get;
            set;
        }
        
        public System.Windows.Data.IValueConverter BoolToFavImageConverter {
            get;
            set;
        }
        
        public System.Windows.Data.IValueConverter IntToRatingImageConverter {
            get;
            set;
        }
        
        public void Initialize(System.Windows.FrameworkElement rootElement) {
            this.grid1 = ((System.Windows.Controls.Grid)(rootElement.FindName("grid1")));
            this.rowDefinition1 = ((System.Windows.Controls.RowDefinition)(rootElement.FindName("rowDefinition1")));
            this.checkBox1 = ((System.Windows.Controls.CheckBox)(rootElement.FindName("checkBox1")));
            this.textBlock1 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock1")));
            this.textBlock2 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock2")));
            this.textBlock3 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock3")));
            this.image1 = ((System.Windows.Controls.Image)(rootElement.FindName("image1")));
            this.image2 = ((System.Windows.Controls.Image)(rootElement.FindName("image2")));
            // The handler is attached before the check below, so an album assigned later still
            // gets bound. If the DataContext is not a HeliumAlbum at this point, nothing is bound
            // until it changes to one.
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
            // Cleanup runs first, so the old album's handlers are detached whatever the new value
            // is. If the new DataContext is null or another type, the item stays unbound and the
            // controls keep their last values.
            this.Bindings_rootElement.Cleanup();
            if ((sender as System.Windows.FrameworkElement)!.DataContext is Helium.Models.HeliumAlbum dataRoot) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        /// <summary>
        /// Bindings_rootElement
        /// </summary>
        private class App_DataTemplate3_Bindings_rootElement {
            
            /// <summary>
            /// Both references are null before Initialize and after Cleanup. Cleanup tests
            /// _targetRoot to tell whether there is anything to detach, so a second call does
            /// nothing.
            /// </summary>
            private App_DataTemplate3 _targetRoot;
            
            private Helium.Models.HeliumAlbum _dataRoot;
            
            private App_DataTemplate3_BindingsTrackings_rootElement _bindingsTrackings;
            
            // IsSelected
            private bool _settingBinding2;
            
            public void Initialize(App_DataTemplate3 targetRoot, Helium.Models.HeliumAlbum dataRoot) {
                this._targetRoot = targetRoot;
                this._dataRoot = dataRoot;
                this._bindingsTrackings = new App_DataTemplate3_BindingsTrackings_rootElement(this);
                this.Update();
                this._bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
                // Any change to the check box's ToggleButton.IsChecked, whether from a click or
                // from code, calls OnTargetChanged0 through this property-descriptor hook.
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, typeof(System.Windows.Controls.Primitives.ToggleButton)).AddValueChanged(this._targetRoot.checkBox1, this.OnTargetChanged0);
            }
            
            public void Cleanup() {
                if ((this._targetRoot != null)) {
                    // Handlers come off in the reverse of the order Initialize attached them, and
                    // the references those handlers read are cleared only afterwards.
                    System.ComponentModel.DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, typeof(System.Windows.Controls.Primitives.ToggleButton)).RemoveValueChanged(this._targetRoot.checkBox1, this.OnTargetChanged0);
                    this._bindingsTrackings.Cleanup();
                    this._dataRoot = null;
                    this._targetRoot = null;
                }
            }
            
            public void Update() {
                global::Helium.Models.HeliumAlbum obj = this._dataRoot;
                // Apart from IsSelected, nothing re-reads these values later. A change to the
                // name, artist, year, favourite flag or rating shows only after Update runs again
                // for a new DataContext.
                global::System.String aggregatedAlbumName = obj.AggregatedAlbumName;
                global::System.String albumArtistString = obj.AlbumArtistString;
                global::System.Type _imageSourceType = typeof(global::System.Windows.Media.ImageSource);
                this._targetRoot.grid1.Width = global::Helium.App.Helpers.StyleHelper.ThumbnailWidth;
                this._targetRoot.rowDefinition1.Height = global::Helium.App.Helpers.StyleHelper.ThumbnailHeigtAlbumsGd;
                // Visibility comes from the shared StyleHelper.EnableMultiSelect setting rather
                // than from the album, and the converter gets no parameter or culture.
                this._targetRoot.checkBox1.Visibility = ((global::System.Windows.Visibility)(this._targetRoot.BooleanToVisibilityConverter.Convert(global::Helium.App.Helpers.StyleHelper.EnableMultiSelect, typeof(global::System.Windows.Visibility), null, null)));
                this._targetRoot.textBlock1.Text = albumArtistString;
                this._targetRoot.textBlock1.ToolTip = albumArtistString;
                this._targetRoot.textBlock2.Text = aggregatedAlbumName;
                this._targetRoot.textBlock2.ToolTip = aggregatedAlbumName;
                this._targetRoot.textBlock3.Visibility = obj.YearIsVisible;
                this._targetRoot.textBlock3.Text = obj.ReleaseYear.ToString();
                // Both converter results are cast straight to ImageSource, so each converter must
                // return an ImageSource or null; any other type throws InvalidCastException here.
                this._targetRoot.image1.Source = ((global::System.Windows.Media.ImageSource)(this._targetRoot.BoolToFavImageConverter.Convert(obj.IsFavourite, _imageSourceType, null, null)));
                this._targetRoot.image2.Source = ((global::System.Windows.Media.ImageSource)(this._targetRoot.IntToRatingImageConverter.Convert(obj.Rating, _imageSourceType, null, null)));
                this.Update0_IsSelected(obj);
            }
            
            private void Update0_IsSelected(global::Helium.Models.HeliumAlbum value) {
                global::System.Boolean _localValue = value.IsSelected;
                // IsChecked is a bool?, so object.Equals compares boxed values. A checked box with
                // IsSelected true counts as equal and the write is skipped, while an indeterminate
                // (null) box never matches and is always overwritten.
                if ((!object.Equals(this._targetRoot.checkBox1.IsChecked, _localValue))) {
                    // The flag is raised so that OnTargetChanged0, fired by this IsChecked write,
                    // does not send the same value back to the album; finally clears it even if
                    // the setter throws.
                    this._settingBinding2 = true;
                    try {
                        this._targetRoot.checkBox1.IsChecked = _localValue;
                    }
                    finally {
                        this._settingBinding2 = false;
                    }
                }
            }
            
            private void OnTargetChanged0(object sender, global::System.EventArgs e) {
                global::Helium.Models.HeliumAlbum obj = this._dataRoot;
                if ((this._settingBinding2 != true)) {
                    try {
                        // Runs only for changes the bindings did not make themselves. An
                        // indeterminate (null) check box is written as false, and any exception
                        // from the album's setter is discarded.
                        obj.IsSelected = this._targetRoot.checkBox1.IsChecked.GetValueOrDefault();
                    }
                    catch {
                    }
                }
            }
            
            /// <summary>
            /// BindingsTrackings_rootElement
            /// </summary>
            private class App_DataTemplate3_BindingsTrackings_rootElement {
                
                /// <summary>
                /// The bindings object is held weakly, so the album's PropertyChanged handler,
                /// which references this tracker, does not by itself keep it alive.
                /// </summary>
                private global::System.WeakReference _bindingsWeakRef;
                
                private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;
                
                public App_DataTemplate3_BindingsTrackings_rootElement(App_DataTemplate3_Bindings_rootElement bindings) {
                    this._bindingsWeakRef = new System.WeakReference(bindings);
                }
                
                public void Cleanup() {
                    // Passing null as the new source moves tracking off the current album through
                    // the same helper that attached it.
                    this.SetPropertyChangedEventHandler0(null);
                }
                
                public void SetPropertyChangedEventHandler0(global::Helium.Models.HeliumAlbum value) {
                    global::CompiledBindings.WPF.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref this._propertyChangeSource0, value, this.OnPropertyChanged0);
                }
                
                private void OnPropertyChanged0(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
                    App_DataTemplate3_Bindings_rootElement bindings;
                    // A null result means the bindings object is no longer available, and the
                    // handler returns without touching any control.
                    bindings = global::CompiledBindings.WPF.CompiledBindingsHelper.TryGetBindings<App_DataTemplate3_Bindings_rootElement>(ref this._bindingsWeakRef, this.Cleanup);
                    if ((bindings == null)) {
                        return;
                    }
                    global::Helium.Models.HeliumAlbum obj = ((global::Helium.Models.HeliumAlbum)(sender));
                    // A null or empty property name, the usual signal that all properties changed,
                    // is handled the same as an IsSelected change, since IsSelected is the only
                    // property tracked here.
                    if ((string.IsNullOrEmpty(e.PropertyName) || (e.PropertyName == "IsSelected"))) {
                        bindings.Update0_IsSelected(obj);
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591
