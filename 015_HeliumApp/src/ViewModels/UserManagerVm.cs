/*
 * Lists every user for a user-management screen and runs the add, edit and remove actions on them.
 * Each action that succeeds reloads UserManager through GeneralBusiness.PopulateUserManager and
 * then rebuilds Users from it, so the list always reflects the reloaded manager. Edit and remove
 * are enabled only while a user is selected.
 */
using System;
using Helium.App.Types;
using Helium.App.Helpers;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Helium.Business;
using ZalreLia.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.App.Dialogs;
using Helium.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;

namespace Helium.App.ViewModels
{
    public class UserManagerVm : ViewModelBase
    {
        #region public variables

        #region Relay commands

        private readonly RelayCommand newUserCommand;
        public RelayCommand NewUserCommand
        {
            get { return newUserCommand; }
        }

        private readonly RelayCommand editUserCommand;
        public RelayCommand EditUserCommand
        {
            get { return editUserCommand; }
        }

        private readonly RelayCommand removeUserCommand;
        public RelayCommand RemoveUserCommand
        {
            get { return removeUserCommand; }
        }

        #endregion

        #region Users

        /// <summary>
        /// Filled only by populate; each entry carries the avatar colour, the initial letter and a
        /// HeliumUser built from the manager's record.
        /// </summary>
        private ObservableCollection<UserContainer> users;

        public ObservableCollection<UserContainer> Users
        {
            get => users;
            set
            {
                users = value;
                OnPropertyChanged(() => Users);
            }
        }

        /// <summary>
        /// Slected user
        /// </summary>
        private UserContainer selectedUser;

        public UserContainer SelectedUser
        {
            get => this.selectedUser;
            set
            {
                selectedUser = value;
                OnPropertyChanged(() => SelectedUser);
            }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Rebuilds the list from UserManager.Users. It needs every VisualName to be non-empty,
        /// because the first character is read for the initial.
        /// </summary>
        private void populate()
        {
            // Clearing in place keeps the same collection instance, so a view bound to Users sees
            // the removals and additions.
            users.Clear();

            var umgr = ServiceLocator.Instance.UserManager;

            foreach (var usr in umgr.Users)
            {
                var u = new HeliumUser();
                u.CopyFromTagUser(usr);

                var nu = new UserContainer
                {
                    User = u,
                    Color = GeneralAppHelpers.GetAvatarBrush(usr.VisualName),
                    InitialChar = Char.ToUpperInvariant(usr.VisualName[0]).ToString(),
                    VisualName = usr.VisualName
                };
                users.Add(nu);
            }
        }
        #endregion


        #region Constructor

        public UserManagerVm()
        {
            newUserCommand = new RelayCommand(executeNewUser);
            // The predicate makes edit and remove unavailable until SelectedUser is set.
            editUserCommand = new RelayCommand(executeEditUser, () => selectedUser != null);
            removeUserCommand = new RelayCommand(executeRemoveUser, () => selectedUser != null);

            users = new ObservableCollection<UserContainer>();

            populate();
        }


        #endregion

        #region Relay commands
        private void executeNewUser(object param)
        {
            // The list is reloaded only when the dialog reports success.
            if (UserDetailsDialog.AddUser())
            {
                var gb = new GeneralBusiness();
                // The manager is repopulated first, because populate reads from it.
                gb.PopulateUserManager(ServiceLocator.Instance.UserManager);
                populate();
            }
        }

        private void executeEditUser(object param)
        {
            if (UserDetailsDialog.EditUser(selectedUser.User))
            {
                var gb = new GeneralBusiness();
                gb.PopulateUserManager(ServiceLocator.Instance.UserManager);
                populate();
            }
        }

        private void executeRemoveUser(object param)
        {
            // The active user and the default user cannot be removed; each case shows a message
            // and stops before the confirmation.
            if (SelectedUser.User.UserId == HeliumGlobal.Instance.ActiveUserId)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("TheActiveUserCannotBeRemoved"));
                return;
            }

            if (SelectedUser.User.IsDefault)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("TheDefaultUserCannotBeRemoved"));
                return;
            }

            // Confirm takes a callback, so the deletion runs after the window closes, and only
            // when DialogResult is true; a dismissed or cancelled dialog changes nothing.
            RadWindow.Confirm(TranslationHelper.GetString("RemoveTheSelectedUser"), (object s, WindowClosedEventArgs args) =>
            {
                if (args.DialogResult == true)
                {
                    var gb = new GeneralBusiness();
                    // After deleting, the manager and then the list are rebuilt so the removed
                    // user disappears.
                    gb.DeleteUser(selectedUser.User);
                    gb.PopulateUserManager(ServiceLocator.Instance.UserManager);
                    populate();
                }
            });
        }
        #endregion
    }
}
