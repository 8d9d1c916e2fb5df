/*
 * Lists the application's users for a management view, each wrapped with avatar data, a color and
 * an initial, and runs the add, edit and remove commands. Every change goes through a dialog, then
 * reloads the shared UserManager from the business layer and refills Users with Populate. Each
 * business call builds its own GeneralBusiness from the resolved connection properties, log and
 * IFromGenerator. Removal refuses the active and the default user.
 */
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Types;
using Helium.Business;
using Helium.App.Models;

namespace Helium.App.Features.UserManagement;

public class UserManagerVm : ViewModelBase
{
    #region Eventhandlers

    public RelayCommand NewUserCommand { get; }
    public RelayCommand EditUserCommand { get; }
    public RelayCommand RemoveUserCommand { get; }

    #endregion Eventhandlers

    #region Properties ************************************************************************

    private ObservableCollection<UserContainer> _users;
    public ObservableCollection<UserContainer> Users
    {
        get => _users;
        set
        {
            _users = value;
            OnPropertyChanged(() => Users);
        }
    }

    private UserContainer _selectedUser;
    public UserContainer SelectedUser
    {
        get => _selectedUser;
        set
        {
            _selectedUser = value;
            OnPropertyChanged(() => SelectedUser);
        }
    }

    #endregion Properties

    #region Public and private methods

    /// <summary>
    /// Clears and refills the _users field in place, so a bound view sees the same collection
    /// updated.
    /// </summary>
    private void Populate()
    {
        _users.Clear ();

        foreach (var user in ServiceLocator.Instance.UserManager.Users)
        {
            // Each user is copied into a HeliumUser, which the edit dialog later receives.
            var heliumUser = new Abstractions.Models.HeliumUser ();
            heliumUser.CopyFromTagUser (user);
            
            var hasAvatar = GetHasAvatar(user.UserId);
            
            var userContainer = new UserContainer()
                                {
                                    User = heliumUser,
                                    Color = GeneralAppHelpers.GetAvatarBrush (user.VisualName),
                                    InitialChar = char.ToUpperInvariant (user.VisualName [0]).ToString (),
                                    VisualName = user.VisualName,
                                    HasAvatar = hasAvatar
                                };

            // Get the avatar.
            if (hasAvatar)
            {
                // The avatar bytes are fetched only when the user has one, costing a second
                // business call for that user.
                userContainer.AvatarImage = GetAvatar(user.UserId);
            }
            _users.Add (userContainer);
        }
    }
    #endregion Public and private methods

    #region Constructor / Destructor

    public UserManagerVm()
    {
        NewUserCommand = new RelayCommand (ExecuteNewUser);
        // Edit and remove are enabled only while a user is selected.
        EditUserCommand = new RelayCommand (ExecuteEditUser, () => SelectedUser != null);
        RemoveUserCommand = new RelayCommand (ExecuteRemoveUser, () => SelectedUser != null);

        // Created before Populate, which clears this collection rather than creating it.
        _users = new ObservableCollection<UserContainer> ();

        Populate ();
    }

    #endregion Constructor / Destructor

    #region Eventhandlers

    private bool GetHasAvatar(int userId)
    {
        var fromGenerator = ServiceLocator.Instance.Resolve<Core.Utils.IFromGenerator>();
        var bus = GeneralBusiness.GeneralBusinessFactory (ServiceLocator.Instance.Resolve <Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);

        return bus.UserHasAvatar(userId);
    }
    private byte[] GetAvatar(int userId)
    {
        var fromGenerator = ServiceLocator.Instance.Resolve<Core.Utils.IFromGenerator>();
        var bus = GeneralBusiness.GeneralBusinessFactory (ServiceLocator.Instance.Resolve <Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);

        return bus.GetUserAvatar(userId);
    }

    /// <summary>
    /// Runs only when the add dialog reports success; the list is refilled after the user manager
    /// reload completes.
    /// </summary>
    private async void ExecuteNewUser(object param)
    {
        if (UserDetailsDialog.AddUser())
        {
            var fromGenerator = ServiceLocator.Instance.Resolve<Core.Utils.IFromGenerator>();
            await GeneralBusiness.GeneralBusinessFactory (ServiceLocator.Instance.Resolve <Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator).PopulateUserManagerAsync (ServiceLocator.Instance.UserManager);
            Populate ();
        }
    }
    
    private async void ExecuteEditUser(object param)
    {
        // The selected user's HeliumUser copy is passed to the dialog; on success the data is
        // reloaded and the list rebuilt.
        if (UserDetailsDialog.EditUser((SelectedUser.User)))
        {
            var fromGenerator = ServiceLocator.Instance.Resolve<Core.Utils.IFromGenerator>();
            await GeneralBusiness.GeneralBusinessFactory (ServiceLocator.Instance.Resolve <Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator).PopulateUserManagerAsync (ServiceLocator.Instance.UserManager);
            Populate ();
        }
    }

    private void ExecuteRemoveUser(object param)
    {
        // Checked before confirming: the active user and the default user each get a message and
        // are not removed.
        if (SelectedUser.User.UserId == HeliumGlobal.Instance.ActiveUserId)
        {
            MessageBoxWindow.ShowMessage (TranslationHelper.GetString ("TheActiveUserCannotBeRemoved"));
            return;
        }

        if (SelectedUser.User.IsDefault)
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString ("TheDefaultUserCannotBeRemoved"));
            return;
        }

        // The callback runs when the confirm dialog closes and reads SelectedUser at that time.
        RadWindow.Confirm(TranslationHelper.GetString ("RemoveTheSelectedUser"), async (s, args) =>
                                                                                {
                                                                                    // DialogResult is a nullable bool, so both cancel
                                                                                    // and closing without a choice skip removal.
                                                                                    if (args.DialogResult == true)
                                                                                    {
                                                                                        var fromGenerator = ServiceLocator.Instance.Resolve<Core.Utils.IFromGenerator>();
                                                                                        var bus = GeneralBusiness.GeneralBusinessFactory (ServiceLocator.Instance.Resolve <Abstractions.Interfaces.IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);
                                                                                        // Captured before deletion so the active user can be
                                                                                        // found again in the reloaded list.
                                                                                        var activeUserId = HeliumGlobal.Instance.ActiveUserId;
                                                                                        bus.DeleteUser (SelectedUser.User);
                                                                                        
                                                                                        await bus.PopulateUserManagerAsync (ServiceLocator.Instance.UserManager);
                                                                                        // The active user is held by its index in the list, which
                                                                                        // moves when a user before it is removed.
                                                                                        HeliumGlobal.Instance.ActiveUserIndex = ServiceLocator.Instance.UserManager.GetUserIndexByUserID (activeUserId);
                                                                                        Populate ();
                                                                                    }
                                                                                });
    }
    #endregion Eventhandlers
}
