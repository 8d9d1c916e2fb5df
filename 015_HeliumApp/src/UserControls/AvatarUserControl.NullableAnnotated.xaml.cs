/*
 * Shows the active user's avatar image, or the grid bound to MainVm when the user has none. Init
 * stores the view model, loads the avatar if one exists and sets the data context; ReloadAvatar
 * checks again and switches between the two views. Every check and fetch builds a new
 * GeneralBusiness from services resolved through ServiceLocator. Exactly one of the two grids is
 * visible at a time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Core.Utils;

namespace Helium.App.UserControls;

public partial class AvatarUserControl : UserControl
{
    MainVm? _vm;

    public AvatarUserControl()
    {
        this.InitializeComponent();
    }

    public void Init(MainVm vm)
    {
        _vm = vm;
        int userId = HeliumGlobal.Instance.ActiveUserId;
        // With no avatar, Init leaves both grids as the markup sets them.
        if (GetHasAvatar(userId))
        {
            LoadAvatar(userId);
        }
        ContainerGrid.DataContext = vm;
    }

    public void ReloadAvatar()
    {
        int userId = HeliumGlobal.Instance.ActiveUserId;
        if (GetHasAvatar(userId))
        {
            LoadAvatar(userId);
        }
        else
        {
            ClearAvatar();
        }
    }

    public void ClearAvatar()
    {
        ContainerGrid.Visibility = Visibility.Visible;
        AvatarGrid.Visibility = Visibility.Collapsed;
    }

    private bool GetHasAvatar(int userId)
    {
        var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        var business = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);
        return business.UserHasAvatar(userId);
    }

    private void LoadAvatar(int userId)
    {
        var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        var business = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);
        // Only UserId is set, since GetAvatar reads nothing else.
        var dummyUser = new HeliumUser { UserId = userId };
        var avatar = GetAvatar(dummyUser);
        if (avatar != null)
        {
            BitmapImage bi = new();
            using (MemoryStream ms = new MemoryStream(avatar))
            {
                ms.Position = 0;
                bi.BeginInit();
                bi.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad decodes the whole stream during EndInit, so the stream can be disposed
                // when the using block ends; Freeze then makes the bitmap immutable.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.UriSource = null;
                bi.StreamSource = ms;
                bi.EndInit();
            }
            bi.Freeze();
            AvatarImage.Source = bi;
        }
        // The grids switch even when no bytes came back, and in that case AvatarImage keeps
        // whatever Source it had before.
        ContainerGrid.Visibility = Visibility.Collapsed;
        AvatarGrid.Visibility = Visibility.Visible;
    }


    private byte[]? GetAvatar(HeliumUser user)
    {
        if (user == null)
        {
            return null;
        }
        var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        var business = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);
        return business.GetUserAvatar(user.UserId);
    }
}
