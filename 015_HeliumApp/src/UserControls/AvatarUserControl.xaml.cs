/*
 * Shows the active user's avatar image, or the alternate content grid when the user has none. Init
 * and ReloadAvatar ask the business layer whether the active user has an avatar, then LoadAvatar
 * fetches the bytes and swaps which grid is visible. Each helper builds its own GeneralBusiness
 * instance from services resolved through ServiceLocator.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Core.Utils;

namespace Helium.App.UserControls;

public partial class AvatarUserControl
{
    private MainVm _vm;
    public AvatarUserControl()
    {
        InitializeComponent();
    }

    public void Init(MainVm vm)
    {
        // Unlike ReloadAvatar, Init does not call ClearAvatar when there is no avatar, so the
        // grids keep their XAML visibility.
        _vm = vm;

        var activeUserId = HeliumGlobal.Instance.ActiveUserId;

        if (GetHasAvatar(activeUserId))
        {
            LoadAvatar(activeUserId);
        }

        ContainerGrid.DataContext = vm;
    }

    public void ReloadAvatar()
    {
        var activeUserId = HeliumGlobal.Instance.ActiveUserId;

        if (GetHasAvatar(activeUserId))
        {
            LoadAvatar(activeUserId);
        }
        else
        {
            ClearAvatar();
        }

    }

    /// <summary>
    /// Shows the fallback grid bound to the view model and hides the image grid.
    /// </summary>
    public void ClearAvatar()
    {
        ContainerGrid.Visibility = Visibility.Visible;
        AvatarGrid.Visibility = Visibility.Collapsed;
    }

    private bool GetHasAvatar(int userId)
    {
        var generator = ServiceLocator.Instance.Resolve<IFromGenerator>();

        var busUser = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, generator);
        return busUser.UserHasAvatar(userId);
    }

    /// <summary>
    /// When no bytes come back, the previous image source is kept but the avatar grid is still
    /// shown.
    /// </summary>
    private void LoadAvatar(int userId)
    {
        var generator = ServiceLocator.Instance.Resolve<IFromGenerator>();

        var busUser = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, generator);

        var user = new HeliumUser() {UserId = userId};

        var avatar = GetAvatar(user);

        if (avatar != null)
        {
            var bitmapImage = new BitmapImage();
            using (var memoryStream = new MemoryStream(avatar))
            {
                memoryStream.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad reads the whole stream during EndInit, so the image stays valid after the
                // MemoryStream is disposed; Freeze then makes it read-only and usable across
                // threads.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.UriSource = null;
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
            }

            bitmapImage.Freeze();

            AvatarImage.Source = bitmapImage;
        }

        ContainerGrid.Visibility = Visibility.Collapsed;
        AvatarGrid.Visibility = Visibility.Visible;
    }

    private byte[] GetAvatar(HeliumUser user)
    {
        if (user == null)
        {
            return null;
        }

        var generator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        var busUser = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, generator);

        return busUser.GetUserAvatar(user.UserId);
    }
}
