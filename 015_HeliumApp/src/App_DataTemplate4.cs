/*
 * Fills a larger album item view from a HeliumAlbum: an image control, an item count, a review
 * glyph, artist and album text, a year button, a heart control, a rating image and a selection
 * check box. Initialize resolves the named controls and binds to the album in the root element's
 * DataContext. The nested bindings push all values once, then follow PropertyChanged for
 * IsSelected, AlbumImage, AlbumId and IsFavourite. IsSelected also flows back from the check box
 * to the album, guarded by a flag. A DataContext change rebuilds the bindings for the new album.
 */
#pragma warning disable 1591

namespace Helium.App {
    
    
    /// <summary>
    /// DataTemplate4
    /// </summary>
    internal class App_DataTemplate4 : CompiledBindings.WPF.IGeneratedDataTemplate {
        
        /// <summary>
        /// These references are resolved by name in Initialize, and every write in the nested
        /// bindings goes through them, so Initialize must come first.
        /// </summary>
        private System.Windows.Controls.Grid grid2;
        
        private System.Windows.Controls.RowDefinition rowDefinition2;
        
        private Helium.App.UserControls.AlbumImageUserControlEx albumImageUserControlEx1;
        
        private System.Windows.Controls.CheckBox checkBox2;
        
        private System.Windows.Controls.TextBlock textBlock4;
        
        private Helium.App.UserControls.GlyphControl glyphControl1;
        
        private System.Windows.Controls.TextBlock textBlock5;
        
        private System.Windows.Controls.TextBlock textBlock6;
        
        private System.Windows.Controls.Button button1;
        
        private Helium.App.UserControls.HeartUserControl heartUserControl1;
        
        private System.Windows.Controls.Image image3;
        
        private App_DataTemplate4_Bindings_rootElement Bindings_rootElement = new App_DataTemplate4_Bindings_rootElement();
        
        /// <summary>
        /// BooleanToVisibilityConverter and BoolToVisibilityConverter are separate properties, and
        /// Update calls all three converters without a null check. Each must be set before an album
        /// reaches Initialize, or Update throws a NullReferenceException.
        /// </summary>
        public System.Windows.Data.IValueConverter BooleanToVisibilityConverter {
            get;
            set;
        }
        
        public System.Windows.Data.IValueConverter BoolToVisibilityConverter {
            get;
            set;
        }
        
        public System.Windows.Data.IValueConverter IntToRatingImageConverter {
            get;
            set;
        }
        
        public void Initialize(System.Windows.FrameworkElement rootElement) {
            this.grid2 = ((System.Windows.Controls.Grid)(rootElement.FindName("grid2")));
            this.rowDefinition2 = ((System.Windows.Controls.RowDefinition)(rootElement.FindName("rowDefinition2")));
            this.albumImageUserControlEx1 = ((Helium.App.UserControls.AlbumImageUserControlEx)(rootElement.FindName("albumImageUserControlEx1")));
            this.checkBox2 = ((System.Windows.Controls.CheckBox)(rootElement.FindName("checkBox2")));
            this.textBlock4 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock4")));
            this.glyphControl1 = ((Helium.App.UserControls.GlyphControl)(rootElement.FindName("glyphControl1")));
            this.textBlock5 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock5")));
            this.textBlock6 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock6")));
            this.button1 = ((System.Windows.Controls.Button)(rootElement.FindName("button1")));
            this.heartUserControl1 = ((Helium.App.UserControls.HeartUserControl)(rootElement.FindName("heartUserControl1")));
            this.image3 = ((System.Windows.Controls.Image)(rootElement.FindName("image3")));
            // The handler is attached before the check below, so an album assigned later still
            // gets bound; a DataContext that is not a HeliumAlbum leaves the item unbound for now.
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
            // The old album's handlers come off before the new value is inspected. A null or
            // non-album DataContext leaves the controls showing the previous album's values.
            this.Bindings_rootElement.Cleanup();
            if ((sender as System.Windows.FrameworkElement)!.DataContext is Helium.Models.HeliumAlbum dataRoot) {
                this.Bindings_rootElement.Initialize(this, dataRoot);
            }
        }
        
        /// <summary>
        /// Bindings_rootElement
        /// </summary>
        private class App_DataTemplate4_Bindings_rootElement {
            
            /// <summary>
            /// Both references are null before Initialize and after Cleanup; Cleanup uses
            /// _targetRoot as its guard, so repeated calls do nothing.
            /// </summary>
            private App_DataTemplate4 _targetRoot;
            
            private Helium.Models.HeliumAlbum _dataRoot;
            
            private App_DataTemplate4_BindingsTrackings_rootElement _bindingsTrackings;
            
            // IsSelected
            private bool _settingBinding8;
            
            public void Initialize(App_DataTemplate4 targetRoot, Helium.Models.HeliumAlbum dataRoot) {
                this._targetRoot = targetRoot;
                this._dataRoot = dataRoot;
                this._bindingsTrackings = new App_DataTemplate4_BindingsTrackings_rootElement(this);
                this.Update();
                this._bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
                // Any change to ToggleButton.IsChecked on the check box, from a click or from
                // code, calls OnTargetChanged0.
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, typeof(System.Windows.Controls.Primitives.ToggleButton)).AddValueChanged(this._targetRoot.checkBox2, this.OnTargetChanged0);
            }
            
            public void Cleanup() {
                if ((this._targetRoot != null)) {
                    // The check box hook and the album tracking are removed before the references
                    // their handlers read are cleared.
                    System.ComponentModel.DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, typeof(System.Windows.Controls.Primitives.ToggleButton)).RemoveValueChanged(this._targetRoot.checkBox2, this.OnTargetChanged0);
                    this._bindingsTrackings.Cleanup();
                    this._dataRoot = null;
                    this._targetRoot = null;
                }
            }
            
            public void Update() {
                global::Helium.Models.HeliumAlbum obj = this._dataRoot;
                global::System.String aggregatedAlbumName = obj.AggregatedAlbumName;
                global::System.String albumArtistString = obj.AlbumArtistString;
                // AlbumId is read once here for the image control's AlbumId and the button's
                // CommandParameter. A later AlbumId notification reaches only the heart control,
                // through Update0_AlbumId.
                global::System.Int32 albumId = obj.AlbumId;
                // ThumbnailWidth is read once and used for both the grid width and the image
                // control's MaxWidth, so one Update gives both the same value.
                global::System.Double actualWidth = global::Helium.App.Helpers.StyleHelper.ThumbnailWidth;
                global::System.Type _visibilityType = typeof(global::System.Windows.Visibility);
                this._targetRoot.grid2.Width = actualWidth;
                this._targetRoot.rowDefinition2.Height = global::Helium.App.Helpers.StyleHelper.ThumbnailHeigtAlbumsGd;
                this._targetRoot.albumImageUserControlEx1.Height = global::Helium.App.Helpers.StyleHelper.ThumbnailActualHeightAlbums;
                this._targetRoot.albumImageUserControlEx1.MaxWidth = actualWidth;
                this._targetRoot.albumImageUserControlEx1.AlbumId = albumId;
                this._targetRoot.checkBox2.Visibility = ((global::System.Windows.Visibility)(this._targetRoot.BooleanToVisibilityConverter.Convert(global::Helium.App.Helpers.StyleHelper.EnableMultiSelect, _visibilityType, null, null)));
                // TotalItems, HasReview, the names, the year and the rating are set only in
                // Update, so they change only when a new DataContext triggers it again.
                this._targetRoot.textBlock4.Text = obj.TotalItems.ToString();
                this._targetRoot.glyphControl1.Visibility = ((global::System.Windows.Visibility)(this._targetRoot.BoolToVisibilityConverter.Convert(obj.HasReview, _visibilityType, null, null)));
                this._targetRoot.textBlock5.Text = albumArtistString;
                this._targetRoot.textBlock5.ToolTip = albumArtistString;
                this._targetRoot.textBlock6.Text = aggregatedAlbumName;
                this._targetRoot.textBlock6.ToolTip = aggregatedAlbumName;
                // The button takes YearIsVisible directly as its Visibility, the album id as
                // CommandParameter and the raw ReleaseYear value, not a string, as Content.
                this._targetRoot.button1.Visibility = obj.YearIsVisible;
                this._targetRoot.button1.CommandParameter = albumId;
                this._targetRoot.button1.Content = obj.ReleaseYear;
                this._targetRoot.image3.Source = ((global::System.Windows.Media.ImageSource)(this._targetRoot.IntToRatingImageConverter.Convert(obj.Rating, typeof(global::System.Windows.Media.ImageSource), null, null)));
                // Update0 then writes the four tracked properties; it is the same routine
                // PropertyChanged runs for a null or empty property name.
                this.Update0(obj);
            }
            
            /// <summary>
            /// Each step writes only its own control properties, so OnPropertyChanged0 can also run
            /// any one of them alone.
            /// </summary>
            private void Update0(global::Helium.Models.HeliumAlbum value) {
                this.Update0_IsSelected(value);
                this.Update0_AlbumImage(value);
                this.Update0_AlbumId(value);
                this.Update0_IsFavourite(value);
            }
            
            private void Update0_IsSelected(global::Helium.Models.HeliumAlbum value) {
                global::System.Boolean _localValue = value.IsSelected;
                // The background and the image control's selection are rewritten on every call;
                // only the check box write is skipped when it already matches.
                this._targetRoot.grid2.Background = global::Helium.App.Converters.ConverterHelpers.AlbumItemBackground(_localValue);
                this._targetRoot.albumImageUserControlEx1.IsSelected = _localValue;
                // object.Equals compares the boxed bool? with the bool. A checked box with
                // IsSelected true is equal and skipped, while an indeterminate (null) box never
                // matches and is overwritten.
                if ((!object.Equals(this._targetRoot.checkBox2.IsChecked, _localValue))) {
                    // The flag keeps OnTargetChanged0, fired by this write, from pushing the value
                    // back to the album, and finally clears it even if the setter throws.
                    this._settingBinding8 = true;
                    try {
                        this._targetRoot.checkBox2.IsChecked = _localValue;
                    }
                    finally {
                        this._settingBinding8 = false;
                    }
                }
            }
            
            private void Update0_AlbumImage(global::Helium.Models.HeliumAlbum value) {
                this._targetRoot.albumImageUserControlEx1.Source = value.AlbumImage;
            }
            
            private void Update0_AlbumId(global::Helium.Models.HeliumAlbum value) {
                this._targetRoot.heartUserControl1.ItemId = value.AlbumId;
            }
            
            private void Update0_IsFavourite(global::Helium.Models.HeliumAlbum value) {
                this._targetRoot.heartUserControl1.IsFavourite = value.IsFavourite;
            }
            
            private void OnTargetChanged0(object sender, global::System.EventArgs e) {
                global::Helium.Models.HeliumAlbum obj = this._dataRoot;
                if ((this._settingBinding8 != true)) {
                    try {
                        // This line is reached only for changes the bindings did not make. A null
                        // IsChecked is written as false, and an exception from the album's setter
                        // is discarded.
                        obj.IsSelected = this._targetRoot.checkBox2.IsChecked.GetValueOrDefault();
                    }
                    catch {
                    }
                }
            }
            
            /// <summary>
            /// BindingsTrackings_rootElement
            /// </summary>
            private class App_DataTemplate4_BindingsTrackings_rootElement {
                
                /// <summary>
                /// The weak reference keeps the album's PropertyChanged handler, which points at
                /// this tracker, from keeping the bindings object alive on its own.
                /// </summary>
                private global::System.WeakReference _bindingsWeakRef;
                
                private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;
                
                public App_DataTemplate4_BindingsTrackings_rootElement(App_DataTemplate4_Bindings_rootElement bindings) {
                    this._bindingsWeakRef = new System.WeakReference(bindings);
                }
                
                public void Cleanup() {
                    // Null as the new source moves tracking off the current album through the same
                    // helper that attached it.
                    this.SetPropertyChangedEventHandler0(null);
                }
                
                public void SetPropertyChangedEventHandler0(global::Helium.Models.HeliumAlbum value) {
                    global::CompiledBindings.WPF.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref this._propertyChangeSource0, value, this.OnPropertyChanged0);
                }
                
                private void OnPropertyChanged0(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
                    App_DataTemplate4_Bindings_rootElement bindings;
                    // If no bindings object comes back, the handler returns without touching any
                    // control.
                    bindings = global::CompiledBindings.WPF.CompiledBindingsHelper.TryGetBindings<App_DataTemplate4_Bindings_rootElement>(ref this._bindingsWeakRef, this.Cleanup);
                    if ((bindings == null)) {
                        return;
                    }
                    global::Helium.Models.HeliumAlbum obj = ((global::Helium.Models.HeliumAlbum)(sender));
                    // A null or empty name refreshes all four tracked properties, a tracked name
                    // refreshes only its own part, and any other property, such as TotalItems, is
                    // ignored.
                    switch (e.PropertyName) {
                        case null:
                        case "":
                            bindings.Update0(obj);
                            break;
                        case "IsSelected":
                            bindings.Update0_IsSelected(obj);
                            break;
                        case "AlbumImage":
                            bindings.Update0_AlbumImage(obj);
                            break;
                        case "AlbumId":
                            bindings.Update0_AlbumId(obj);
                            break;
                        case "IsFavourite":
                            bindings.Update0_IsFavourite(obj);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591
