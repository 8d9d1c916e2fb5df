/*
 * Connects one album item template to a HeliumDisplayAlbum without runtime binding paths, by
 * writing album values straight onto three named controls. Initialize looks up the image, list box
 * and button by name and watches the root element's DataContext. Each time that context is an
 * album, the nested bindings object copies every value over and then subscribes to the album's
 * PropertyChanged. A change to one tracked property refreshes only the control it feeds. Cleanup,
 * or a new DataContext, tears the subscription down before anything is rebuilt.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Helium.App.UserControls {
    /// <summary>
    /// AlbumDetailsViewUserControl_DataTemplate4
    /// </summary>
    internal class AlbumDetailsViewUserControl_DataTemplate4 : CompiledBindings.WPF.IGeneratedDataTemplate
    {
        private Image image1;
        private Telerik.Windows.Controls.RadListBox radListBox1;
        private Button button1;

        /// <summary>
        /// Only one instance exists per template object, so switching DataContext reuses it:
        /// Cleanup, then Initialize again.
        /// </summary>
        private AlbumDetailsViewUserControl_DataTemplate4_Bindings_rootElement Bindings_rootElement = new AlbumDetailsViewUserControl_DataTemplate4_Bindings_rootElement();
        /// <summary>
        /// Must be set before Initialize meets an album context, because Update calls both
        /// converters without a null check.
        /// </summary>
        public IValueConverter AlbumMarginConverter
        {
            get;
            set;
        }

        public IValueConverter BoolToVisibilityConverter
        {
            get;
            set;
        }

        public void Initialize(System.Windows.FrameworkElement rootElement)
        {
            this.image1 = (System.Windows.Controls.Image)rootElement.FindName("image1");
            this.radListBox1 = (Telerik.Windows.Controls.RadListBox)rootElement.FindName("radListBox1");
            this.button1 = (System.Windows.Controls.Button)rootElement.FindName("button1");

            // Subscribing happens before the first check so that a DataContext assigned later is
            // still picked up.
            rootElement.DataContextChanged += this.rootElement_DataContextChanged;

            {
                Models.Types.HeliumDisplayAlbum dataRoot = rootElement.DataContext as Models.Types.HeliumDisplayAlbum;
                if (dataRoot != null)
                {
                    Bindings_rootElement.Initialize(this, dataRoot);
                }
            }
        }

        public void Cleanup(System.Windows.FrameworkElement rootElement)
        {
            rootElement.DataContextChanged -= this.rootElement_DataContextChanged;
            Bindings_rootElement.Cleanup();
        }

        private void rootElement_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Detaches from the old album first. If the new context is not an album, the controls
            // keep the values they were last given.
            Bindings_rootElement.Cleanup();
            Models.Types.HeliumDisplayAlbum dataRoot = ((System.Windows.FrameworkElement)sender).DataContext as Models.Types.HeliumDisplayAlbum;
            if (dataRoot != null)
            {
                Bindings_rootElement.Initialize(this, dataRoot);
            }
        }

        private class AlbumDetailsViewUserControl_DataTemplate4_Bindings_rootElement
        {
            /// <summary>
            /// Both references are null between Cleanup and the next Initialize. Cleanup uses that
            /// as its "already cleaned" flag.
            /// </summary>
            private AlbumDetailsViewUserControl_DataTemplate4 _targetRoot;
            private Models.Types.HeliumDisplayAlbum _dataRoot;
            private AlbumDetailsViewUserControl_DataTemplate4_BindingsTrackings_rootElement _bindingsTrackings;

            public void Initialize(
                AlbumDetailsViewUserControl_DataTemplate4 targetRoot,
                Models.Types.HeliumDisplayAlbum dataRoot)
            {
                this._targetRoot = targetRoot;
                this._dataRoot = dataRoot;
                // A new tracking object is made on every Initialize, so no handler state carries
                // over from an earlier album.
                this._bindingsTrackings = new AlbumDetailsViewUserControl_DataTemplate4_Bindings_rootElement.AlbumDetailsViewUserControl_DataTemplate4_BindingsTrackings_rootElement(this);
                // Controls are filled before the subscription, so a change raised during setup can
                // only arrive after the initial values are in place.
                this.Update();
                this._bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
            }

            public void Update()
            {
                Models.Types.HeliumDisplayAlbum obj = this._dataRoot;
                // Image source and button visibility are written only here and never from
                // OnPropertyChanged0. Changes to AlbumImageBitmap or Expandable show up only on
                // the next Initialize.
                this._targetRoot.image1.Source = obj?.AlbumImageBitmap;
                // The converter receives a boxed nullable bool, which is null when obj is null,
                // and its result is cast to Visibility.
                this._targetRoot.button1.Visibility = (Visibility)(this._targetRoot.BoolToVisibilityConverter.Convert(obj?.Expandable, typeof(Visibility), null, null));
                this.Update0(obj);
            }

            private void Update0(Models.Types.HeliumDisplayAlbum value)
            {
                this.Update0_Height(value);
                this.Update0_TopMargin(value);
                this.Update0_Expanded(value);
                this.Update0_GroupedTracks(value);
                this.Update0_ExpandedText(value);
            }

            private void Update0_Height(Models.Types.HeliumDisplayAlbum value)
            {
                // A null album gives height 0, e.g. value null → Height 0.
                this._targetRoot.radListBox1.Height = value?.Height ?? 0;
            }

            private void Update0_TopMargin(Models.Types.HeliumDisplayAlbum value)
            {
                this._targetRoot.radListBox1.Margin = (Thickness)(this._targetRoot.AlbumMarginConverter.Convert(value?.TopMargin, typeof(Thickness), null, null));
            }

            private void Update0_Expanded(Models.Types.HeliumDisplayAlbum value)
            {
                // A null album or false Expanded turns off item-level scrolling on the list box.
                ScrollViewer.SetCanContentScroll(this._targetRoot.radListBox1, value?.Expanded ?? false);
            }

            private void Update0_GroupedTracks(Models.Types.HeliumDisplayAlbum value)
            {
                this._targetRoot.radListBox1.ItemsSource = (value?.GroupedTracks);
            }

            private void Update0_ExpandedText(Models.Types.HeliumDisplayAlbum value)
            {
                this._targetRoot.button1.Content = value?.ExpandedText;
            }

            public void Cleanup()
            {
                // Makes repeated Cleanup calls, and a call before any Initialize, do nothing.
                if (this._targetRoot == null)
                {
                    return;
                }

                this._bindingsTrackings.Cleanup();
                this._dataRoot = null;
                this._targetRoot = null;
            }

            private class AlbumDetailsViewUserControl_DataTemplate4_BindingsTrackings_rootElement
            {
                /// <summary>
                /// Holds the bindings weakly, so the handler registered on the album does not keep
                /// the bindings object alive through this class.
                /// </summary>
                private WeakReference _bindingsWeakRef;
                private INotifyPropertyChanged _propertyChangeSource0;

                public AlbumDetailsViewUserControl_DataTemplate4_BindingsTrackings_rootElement(AlbumDetailsViewUserControl_DataTemplate4_Bindings_rootElement bindings)
                {
                    this._bindingsWeakRef = new WeakReference(bindings);
                }

                public void Cleanup()
                {
                    // Passing null goes through the same helper as subscribing, with no album as
                    // the new source.
                    this.SetPropertyChangedEventHandler0(null);
                }

                public void SetPropertyChangedEventHandler0(Models.Types.HeliumDisplayAlbum value)
                {
                    CompiledBindings.WPF.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref this._propertyChangeSource0, value, this.OnPropertyChanged0);
                }

                private void OnPropertyChanged0(object sender, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    // Cleanup is handed to the helper along with the weak reference, and a null
                    // result means there are no bindings left to update.
                    AlbumDetailsViewUserControl_DataTemplate4_Bindings_rootElement bindings = CompiledBindings.WPF.CompiledBindingsHelper.TryGetBindings<AlbumDetailsViewUserControl_DataTemplate4_Bindings_rootElement>(ref this._bindingsWeakRef, this.Cleanup);
                    if (bindings == null)
                    {
                        return;
                    }
                    // The sender can be cast directly because the only source registered here is a
                    // HeliumDisplayAlbum.
                    Models.Types.HeliumDisplayAlbum source = (Models.Types.HeliumDisplayAlbum)sender;
                    string propertyName = e.PropertyName;
                    switch (propertyName)
                    {
                        // A null or empty property name follows the INotifyPropertyChanged
                        // convention for "all properties changed". It reruns Update0 but not the
                        // image or visibility updates.
                        case null:
                        case "":
                            bindings.Update0(source);
                            break;
                        // Names outside these cases, such as AlbumImageBitmap, are ignored.
                        case "Height":
                            bindings.Update0_Height(source);
                            break;
                        case "TopMargin":
                            bindings.Update0_TopMargin(source);
                            break;
                        case "Expanded":
                            bindings.Update0_Expanded(source);
                            break;
                        case "GroupedTracks":
                            bindings.Update0_GroupedTracks(source);
                            break;
                        case "ExpandedText":
                            bindings.Update0_ExpandedText(source);
                            break;
                    }
                }
            }
        }
    }
}
