/*
 * Shows a filled or empty heart for an item and toggles it on click, passing the item id and the
 * new state to ChangeFavouriteCommand. The bitmaps live in a static cache shared by every
 * instance, with one slot per combination of favourite state and light or dark theme. Slots are
 * filled lazily from embedded pack resources. Any change to IsFavourite, through binding or the
 * click handler, picks the image again. InvalidateImageCache empties all four slots so later picks
 * reload them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Types;

namespace Helium.App.UserControls
{
    public partial class HeartUserControl : UserControl
    {
        public static readonly DependencyProperty ItemIdProperty =
            DependencyProperty.Register("ItemId", typeof(int), typeof(HeartUserControl),
                new FrameworkPropertyMetadata());

        public static readonly DependencyProperty IsFavouriteProperty =
            DependencyProperty.Register("IsFavourite", typeof(bool), typeof(HeartUserControl),
                new FrameworkPropertyMetadata(SourceProperty_PropertyChanged));

        public static readonly DependencyProperty ChangeFavouriteCommandProperty =
            DependencyProperty.Register("ChangeFavouriteCommand", typeof(RelayCommand), typeof(HeartUserControl),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Four slots keyed by favourite state and theme; null means the slot has not been loaded
        /// yet.
        /// </summary>
        private static BitmapImage? _favDark;
        private static BitmapImage? _notFavDark;
        private static BitmapImage? _favLight;
        private static BitmapImage? _notFavLight;

        /// <summary>
        /// Only the slots are cleared. Controls already showing a bitmap keep it until their
        /// IsFavourite changes or a new control is constructed.
        /// </summary>
        public static void InvalidateImageCache()
        {
            _favDark = null;
            _notFavDark = null;
            _favLight = null;
            _notFavLight = null;
        }

        private static BitmapImage LoadResource(string relativePath)
        {
            // A missing resource yields a null result, and the dereference below then throws.
            // SetImage catches that exception.
            var stream = Application.GetResourceStream(
                new Uri("/Helium.App;component/" + relativePath, UriKind.RelativeOrAbsolute));
            var bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.StreamSource = stream!.Stream;
            // OnLoad reads the whole stream during EndInit, so the bitmap no longer depends on the
            // stream afterwards. Freezing makes the bitmap immutable and usable from any thread,
            // which matters because one instance is shared by all controls.
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.EndInit();
            if (bmp.CanFreeze) bmp.Freeze();
            return bmp;
        }

        public int ItemId
        {
            get { return (int)GetValue(ItemIdProperty); }
            set { SetValue(ItemIdProperty, value); }
        }

        public bool IsFavourite
        {
            get { return (bool)GetValue(IsFavouriteProperty); }
            set { SetValue(IsFavouriteProperty, value); }
        }

        public RelayCommand? ChangeFavouriteCommand
        {
            get { return (RelayCommand)GetValue(ChangeFavouriteCommandProperty); }
            set { SetValue(ChangeFavouriteCommandProperty, value); }
        }

        /// <summary>
        /// WPF raises this only when IsFavourite actually changes value.
        /// </summary>
        private static void SourceProperty_PropertyChanged(DependencyObject dobj,
            DependencyPropertyChangedEventArgs e)
        {
            HeartUserControl control = (HeartUserControl)dobj;
            control.SetImage();
        }

        private void SetImage()
        {
            // Any exception from loading is swallowed, leaving FavImage.Source unchanged.
            try
            {
                FavImage.Source = GetCachedImage(IsFavourite, HeliumGlobal.Instance.UseLightTheme);
            }
            catch
            {
            }
        }

        private static BitmapImage GetCachedImage(bool isFavourite, bool lightTheme)
        {
            if (lightTheme)
            {
                // ??= loads a slot on first use and returns the same bitmap afterwards, until
                // InvalidateImageCache resets it.
                if (isFavourite)
                    return _favLight ??= LoadResource("ImagesDark/isfavr.png");
                return _notFavLight ??= LoadResource("ImagesDark/isnfav.png");
            }
            else
            {
                if (isFavourite)
                    return _favDark ??= LoadResource("Images/isfavr.png");
                return _notFavDark ??= LoadResource("Images/isnfav.png");
            }
        }

        public HeartUserControl()
        {
            InitializeComponent();
            // IsFavourite starts at its default of false, which never raises the change callback.
            // Without this call, a control that is never marked favourite would show no image.
            SetImage();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Toggling first raises the change callback, which updates the image, and it makes
            // State carry the new value. If no command is bound, only the image changes.
            IsFavourite = !IsFavourite;
            SetFavouriteHolder holder = new SetFavouriteHolder()
            {
                Id = ItemId,
                State = IsFavourite
            };
            ChangeFavouriteCommand?.Execute(holder);
        }
    }
}
