/*
 * Binds one HeliumAlbum to the named elements of an album tile. Initialize caches the elements,
 * subscribes to DataContextChanged and, when the DataContext is a HeliumAlbum, hands itself and
 * the album to the nested bindings object, whose Update writes every value once. A tracking object
 * then listens to the album's PropertyChanged and reruns only the update for the named property. A
 * value-changed handler on the check box copies IsChecked back into IsSelected. Cleanup, called
 * with the same root, detaches both handlers.
 */
#pragma warning disable 1591

namespace Helium.App {
    using Helium.App.UserControls;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    /// <summary>App_DataTemplate33</summary>
    internal class App_DataTemplate33 : CompiledBindings.WPF.IGeneratedDataTemplate {
#pragma warning restore 1591

        
        #region Fields
        
        /// <summary>
        /// Element references cached by Initialize through FindName; the nested bindings object
        /// writes to them directly via _targetRoot, so each name must exist in the template before
        /// any binding runs.
        /// </summary>
        private System.Windows.Controls.Grid grid1;
        
        private System.Windows.Controls.RowDefinition rowDefinition1;
        
        private Helium.App.UserControls.AlbumImageUserControlEx albumImageUserControlEx1;
        
        private System.Windows.Controls.CheckBox checkBox1;
        
        private System.Windows.Controls.TextBlock textBlock1;
        
        private System.Windows.Controls.Image image1;
        
        private System.Windows.Controls.TextBlock textBlock2;
        
        private System.Windows.Controls.TextBlock textBlock3;
        
        private System.Windows.Controls.TextBlock textBlock4;
        
        private System.Windows.Controls.TextBlock textBlock5;
        
        private System.Windows.Controls.TextBlock textBlock6;
        
        private Helium.App.UserControls.HeartUserControl heartUserControl1;
        #endregion

#pragma warning disable 1591

        /// <summary>
        /// Must be assigned before Initialize sees a HeliumAlbum DataContext, because Update calls
        /// Convert on it, with null parameter and culture, to turn StyleHelper.EnableMultiSelect
        /// into checkBox1's Visibility.
        /// </summary>
        public System.Windows.Data.IValueConverter BooleanToVisibilityConverter { get; set; }
        
        /// <summary>
        /// Elements are looked up before any binding runs, and the DataContextChanged handler is
        /// attached before the first bind, so any later DataContext swap rebinds.
        /// </summary>
        public void Initialize(FrameworkElement rootElement) {
            grid1 = ((System.Windows.Controls.Grid)(rootElement.FindName("grid1")));
            rowDefinition1 = ((System.Windows.Controls.RowDefinition)(rootElement.FindName("rowDefinition1")));
            albumImageUserControlEx1 = ((Helium.App.UserControls.AlbumImageUserControlEx)(rootElement.FindName("albumImageUserControlEx1")));
            checkBox1 = ((System.Windows.Controls.CheckBox)(rootElement.FindName("checkBox1")));
            textBlock1 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock1")));
            image1 = ((System.Windows.Controls.Image)(rootElement.FindName("image1")));
            textBlock2 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock2")));
            textBlock3 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock3")));
            textBlock4 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock4")));
            textBlock5 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock5")));
            textBlock6 = ((System.Windows.Controls.TextBlock)(rootElement.FindName("textBlock6")));
            heartUserControl1 = ((Helium.App.UserControls.HeartUserControl)(rootElement.FindName("heartUserControl1")));
            rootElement.DataContextChanged += rootElement_DataContextChanged;
            // A null or non-album DataContext leaves the elements unbound until DataContextChanged
            // delivers an album.
            if ((rootElement.DataContext as Helium.Models.HeliumAlbum) is Helium.Models.HeliumAlbum DataContext)
            {
                Bindings_rootElement.Initialize(this, DataContext);
            }
        }
        
        /// <summary>
        /// Calling this when no album was ever bound is harmless, because the bindings Cleanup does
        /// nothing while _targetRoot is null.
        /// </summary>
        public void Cleanup(FrameworkElement rootElement) {
            rootElement.DataContextChanged -= rootElement_DataContextChanged;
            Bindings_rootElement.Cleanup();
        }
        
        private void rootElement_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // The old album's subscriptions are released first; if the new context is not an
            // album, the elements keep their last values, since Cleanup does not clear them.
            Bindings_rootElement.Cleanup();
            if ((((FrameworkElement)(sender)).DataContext as Helium.Models.HeliumAlbum) is Helium.Models.HeliumAlbum DataContext)
            {
                Bindings_rootElement.Initialize(this, DataContext);
            }
        }
        private App_DataTemplate33_Bindings_rootElement Bindings_rootElement = new App_DataTemplate33_Bindings_rootElement();
        private class App_DataTemplate33_Bindings_rootElement
        {
            private App_DataTemplate33 _targetRoot;
            private Helium.Models.HeliumAlbum _dataRoot;
            private App_DataTemplate33_BindingsTrackings_rootElement _bindingsTrackings;
            /// <summary>
            /// True only while Update0_IsSelected writes IsChecked, so OnTargetChanged0 ignores
            /// that change instead of writing it back into the album.
            /// </summary>
            private bool _settingBinding8;
            /// <summary>
            /// Fields are set before Update reads them, and both listeners are attached only after
            /// the first full Update, so the initial IsChecked write never reaches
            /// OnTargetChanged0.
            /// </summary>
            public void Initialize(App_DataTemplate33 targetRoot, Helium.Models.HeliumAlbum dataRoot)
            {
                _targetRoot = targetRoot;
                _dataRoot = dataRoot;
                // The tracking object holds this instance through a WeakReference, so the album's
                // PropertyChanged subscription alone does not keep the bindings alive.
                _bindingsTrackings = new App_DataTemplate33_BindingsTrackings_rootElement(this);
                Update();
                _bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
                ((DependencyPropertyDescriptor)DependencyPropertyDescriptor.FromProperty(ToggleButton.IsCheckedProperty, typeof(ToggleButton))).AddValueChanged(_targetRoot.checkBox1, OnTargetChanged0);
            }
            
            public void Cleanup()
            {
                // Guarding on _targetRoot makes a second Cleanup, or one without a prior
                // Initialize, a no-op.
                if (_targetRoot != null)
                {
                    ((DependencyPropertyDescriptor)DependencyPropertyDescriptor.FromProperty(ToggleButton.IsCheckedProperty, typeof(ToggleButton))).RemoveValueChanged(_targetRoot.checkBox1, OnTargetChanged0);
                    _bindingsTrackings.Cleanup();
                    _dataRoot = default(Helium.Models.HeliumAlbum);
                    _targetRoot = default(App_DataTemplate33);
                }
            }
            
            /// <summary>
            /// Values set only here stay fixed until the next Initialize; later notifications
            /// refresh just the members routed through Update0. For example, a TotalItems change
            /// updates textBlock1's tooltip but not its Text, and an AlbumArtistString change
            /// updates textBlock3 but not textBlock2.
            /// </summary>
            public void Update()
            {
                Helium.Models.HeliumAlbum obj = _dataRoot;
                System.String String2 = obj.AlbumArtistString;
                // One width sizes both the grid and the image's MaxWidth, so the image cannot grow
                // wider than its tile.
                System.Double TargetNullValue5 = Helium.App.Helpers.StyleHelper.ThumbnailWidth;
                _targetRoot.grid1.Width = TargetNullValue5;
                _targetRoot.rowDefinition1.Height = Helium.App.Helpers.StyleHelper.ThumbnailHeigtAlbumsGd;
                _targetRoot.albumImageUserControlEx1.Source = obj.AlbumImage;
                _targetRoot.albumImageUserControlEx1.Height = Helium.App.Helpers.StyleHelper.ThumbnailActualHeightAlbums;
                _targetRoot.albumImageUserControlEx1.MaxWidth = TargetNullValue5;
                _targetRoot.albumImageUserControlEx1.AlbumId = obj.AlbumId;
                _targetRoot.checkBox1.Visibility = ((Visibility)(_targetRoot.BooleanToVisibilityConverter.Convert(Helium.App.Helpers.StyleHelper.EnableMultiSelect, typeof(Visibility), null, null)));
                _targetRoot.textBlock1.Text = obj.TotalItems.ToString();
                _targetRoot.image1.Visibility = Helium.App.Converters.ConverterHelpers.BoolToVis(obj.HasReview);
                _targetRoot.textBlock2.Text = String2;
                _targetRoot.textBlock2.ToolTip = String2;
                _targetRoot.textBlock3.Visibility = obj.IsVariousArtistsVisible;
                _targetRoot.textBlock4.ToolTip = obj.AggregatedAlbumName;
                _targetRoot.textBlock5.Visibility = obj.YearIsVisible;
                _targetRoot.textBlock6.Text = obj.ReleaseYear.ToString();
                Update0(obj);
            }
            
            private void Update0(Helium.Models.HeliumAlbum value)
            {
                Update0_IsSelected(value);
                Update0_TotalItems(value);
                Update0_AlbumArtistString(value);
                Update0_AggregatedAlbumName(value);
                Update0_AlbumId(value);
                Update0_IsFavourite(value);
            }
            
            /// <summary>
            /// IsSelected drives three targets: the tile background via AlbumItemBackground, the
            /// image control's selection state, and the check box.
            /// </summary>
            private void Update0_IsSelected(Helium.Models.HeliumAlbum value)
            {
                System.Boolean bValue = value.IsSelected;
                _targetRoot.grid1.Background = Helium.App.Converters.ConverterHelpers.AlbumItemBackground(bValue);
                _targetRoot.albumImageUserControlEx1.IsSelected = bValue;
                // Writing only on a mismatch avoids a change on the check box when it already
                // agrees; a null IsChecked never equals a bool, so it is always overwritten.
                if (((ToggleButton)(_targetRoot.checkBox1)).IsChecked != bValue)
                {
                    _settingBinding8 = true;
                    // The finally block clears the flag even if setting IsChecked throws, so later
                    // user toggles are not ignored.
                    try
                    {
                        ((ToggleButton)(_targetRoot.checkBox1)).IsChecked = new System.Nullable<System.Boolean>(bValue);
                    }
                    finally
                    {
                        _settingBinding8 = false;
                    }
                }
            }
            
            private void Update0_TotalItems(Helium.Models.HeliumAlbum value)
            {
                _targetRoot.textBlock1.ToolTip = Helium.App.Converters.ConverterHelpers.TracksToText(value.TotalItems);
            }
            
            private void Update0_AlbumArtistString(Helium.Models.HeliumAlbum value)
            {
                _targetRoot.textBlock3.Text = value.AlbumArtistString;
            }
            
            private void Update0_AggregatedAlbumName(Helium.Models.HeliumAlbum value)
            {
                _targetRoot.textBlock4.Text = value.AggregatedAlbumName;
            }
            
            private void Update0_AlbumId(Helium.Models.HeliumAlbum value)
            {
                _targetRoot.heartUserControl1.ItemId = value.AlbumId;
            }
            
            private void Update0_IsFavourite(Helium.Models.HeliumAlbum value)
            {
                _targetRoot.heartUserControl1.IsFavourite = value.IsFavourite;
            }
            
            /// <summary>
            /// Runs on each IsChecked change once Initialize has attached it; an indeterminate
            /// state is stored as false.
            /// </summary>
            private void OnTargetChanged0(object sender, EventArgs e)
            {
                Helium.Models.HeliumAlbum obj = _dataRoot;
                if ((_settingBinding8 == false))
                {
                    try
                    {
                        // An exception from the IsSelected setter is caught and discarded. If the
                        // album raises PropertyChanged for IsSelected, Update0_IsSelected finds
                        // IsChecked already equal and does not write it again.
                        obj.IsSelected = ((ToggleButton)(_targetRoot.checkBox1)).IsChecked.GetValueOrDefault();
                    }
                    catch
                    {
                    }
                }
            }
            
            private class App_DataTemplate33_BindingsTrackings_rootElement
            {
                /// <summary>
                /// Weak, so this object, reachable from the album's event, does not keep the
                /// bindings and their target elements alive.
                /// </summary>
                private System.WeakReference _bindingsWeakRef;
                
                private System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;
                
                public App_DataTemplate33_BindingsTrackings_rootElement(App_DataTemplate33_Bindings_rootElement bindings)
                {
                    _bindingsWeakRef = new System.WeakReference(bindings);
                }
                
                public void Cleanup()
                {
                    SetPropertyChangedEventHandler0(default(Helium.Models.HeliumAlbum));
                }
                
                public void SetPropertyChangedEventHandler0(Helium.Models.HeliumAlbum value)
                {
                    // _propertyChangeSource0 is passed by reference so the helper can swap the
                    // tracked source; Cleanup routes a null album through here.
                    CompiledBindings.WPF.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
                }
                
                private void OnPropertyChanged0(object sender, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    // If the bindings object can no longer be reached through the weak reference,
                    // the notification is dropped; the helper also receives Cleanup.
                    if (!(CompiledBindings.WPF.CompiledBindingsHelper.TryGetBindings<App_DataTemplate33_Bindings_rootElement>(ref _bindingsWeakRef, Cleanup) is App_DataTemplate33_Bindings_rootElement bindings)) return;
                    Helium.Models.HeliumAlbum obj = (Helium.Models.HeliumAlbum)(sender);
                    switch (e.PropertyName)
                    {
                        // A null or empty name means any property may have changed, so all live
                        // members are refreshed; names not listed below are ignored.
                        case null:
                        case "":
                            bindings.Update0(obj);
                            break;
                        case "IsSelected":
                            bindings.Update0_IsSelected(obj);
                            break;
                        case "TotalItems":
                            bindings.Update0_TotalItems(obj);
                            break;
                        case nameof(Helium.Models.HeliumAlbum.AlbumArtistString):
                            bindings.Update0_AlbumArtistString(obj);
                            break;
                        case nameof(Helium.Models.HeliumAlbum.AggregatedAlbumName):
                            bindings.Update0_AggregatedAlbumName(obj);
                            break;
                        case nameof(Helium.Models.HeliumAlbum.AlbumId):
                            bindings.Update0_AlbumId(obj);
                            break;
                        case nameof(Helium.Models.HeliumAlbum.IsFavourite):
                            bindings.Update0_IsFavourite(obj);
                            break;
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591
