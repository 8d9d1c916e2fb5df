/*
 * Backs the dialog that creates or edits one user: it holds the display name, tag name, two
 * password entries and a list of access rights, and drives the save button and error flags. Each
 * setter for the names and passwords calls Validate, which checks the values against the users in
 * ServiceLocator.Instance.UserManager and sets CanSave. The constructor picks edit mode when given
 * a user and loads that user's values and rights; otherwise it grants every right. SaveUser then
 * turns the rights list back into a UserPermissions object through GetPermissions and either
 * creates the user or updates it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using Helium.Business;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Interfaces;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// Validation state is kept in the error flags and CanSave, and Validate recomputes it after
    /// every change to a name or password.
    /// </summary>
    public class UserDetailsVm : ViewModelBase
    {
        #region Public variables

        #region Permissions

        /// <summary>
        /// Holds 19 entries with Ids 0 to 18, built by the constructor; GetPermissions reads them
        /// back by Id, so the two mappings must stay in step.
        /// </summary>
        private ObservableCollection<AccessRights> _permissions;

        public ObservableCollection<AccessRights> Permissions
        {
            get => _permissions;

            set
            {
                _permissions = value;
                OnPropertyChanged(() => Permissions);
            }
        }

        #endregion

        #region User Color

        private System.Windows.Media.SolidColorBrush _color;

        public System.Windows.Media.SolidColorBrush Color
        {
            get => _color;

            set
            {
                _color = value;
                OnPropertyChanged(() => Color);
            }
        }

        #endregion

        #region DisplayName

        private string _displayName;

        public string DisplayName
        {
            get => _displayName;

            // Setting the name also sets InitialChar, which in turn sets Color, and then it
            // revalidates.
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);

                if (!String.IsNullOrEmpty(_displayName))
                {
                    // An empty or null name leaves InitialChar and Color as they were.
                    InitialChar = Char.ToUpperInvariant(_displayName[0]).ToString();
                }

                Validate();
            }
        }

        #endregion

        #region TagName

        private string _tagName;

        public string TagName
        {
            get => _tagName;
            set
            {
                _tagName = value;
                OnPropertyChanged(() => TagName);
                Validate();
            }
        }

        #endregion

        #region Inital char

        private string _initialChar;

        public string InitialChar
        {
            get => _initialChar;
            set
            {
                _initialChar = value; OnPropertyChanged(() => InitialChar);
                // The brush comes from the whole display name, not from the initial, so this line
                // relies on _displayName being set before InitialChar.
                Color = GeneralAppHelpers.GetAvatarBrush(_displayName);
            }
        }

        #endregion

        #region Passwords
        /// <summary>
        /// The two entries must match for the user to be saved; a new user starts with both set to
        /// empty, which counts as matching.
        /// </summary>
        private string _password1;

        public string Password1
        {
            get => _password1;
            set
            {
                _password1 = value;
                OnPropertyChanged(() => Password1);
                Validate();
            }
        }

        private string _password2;

        public string Password2
        {
            get => _password2;
            set
            {
                _password2 = value;
                OnPropertyChanged(() => Password2);
                Validate();
            }
        }




        #endregion


        #region CanSave


        /// <summary>
        /// Set only by Validate.
        /// </summary>
        private bool _canSave;

        public bool CanSave
        {
            get => _canSave;

            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        #endregion

        #region ErrorUserName

        private bool _errorUserName;

        public bool ErrorUserName
        {
            get => _errorUserName;

            set
            {
                _errorUserName = value;
                OnPropertyChanged(() => ErrorUserName);
            }
        }

        #endregion

        #region ErrorTagName

        private bool _errorTagName;

        public bool ErrorTagName
        {
            get => _errorTagName;

            set
            {
                _errorTagName = value;
                OnPropertyChanged(() => ErrorTagName);
            }
        }

        #endregion

        #region ErrorPassword

        private bool _errorPassword;

        public bool ErrorPassword
        {
            get => _errorPassword;

            set
            {
                _errorPassword = value;
                OnPropertyChanged(() => ErrorPassword);
            }
        }
        #endregion


        #endregion

        #region Private variables

        /// <summary>
        /// True when the constructor received a user; it decides which checks Validate runs and
        /// whether SaveUser creates or updates.
        /// </summary>
        private readonly bool _editMode;
        /// <summary>
        /// The user passed to the constructor; in edit mode Validate compares against its names,
        /// and SaveUser uses its password and UserId.
        /// </summary>
        private readonly HeliumUser _oldUser;

        #endregion

        #region Private methods

        /// <summary>
        /// CanSave requires a non-empty display name and tag name, and two non-null passwords that
        /// are equal under a current-culture comparison, with neither name flagged as taken. For
        /// example, new user "Ann", tag "ann" and passwords "x"/"x" give true as long as no
        /// existing UserName equals "Ann" or "ann" when case is ignored.
        /// </summary>
        private void Validate()
        {
            var umgr = ServiceLocator.Instance.UserManager;

            //check original validations
            var cs = !(string.IsNullOrEmpty(_displayName) ||
                       string.IsNullOrEmpty(_tagName) || _password1 == null ||
                       _password2 == null || !_password1.Equals(_password2, StringComparison.CurrentCulture));

            //error checking passwords
            if (_password1 != null && _password2 != null)
            {
                // Only a mismatch between the two entries is flagged; two empty passwords are
                // accepted.
                ErrorPassword = !_password1.Equals(_password2, StringComparison.CurrentCulture);
            }
            else
            {
                ErrorPassword = true;
            }

            // When editing, a name is checked against the other users only if it differs from the
            // user's stored name, so the user's own record does not count as a clash.
            if (_editMode)
            {
                //reset original errors
                _errorTagName = false;
                // Clearing both flags first means a name equal to the original is never flagged.
                _errorUserName = false;

                //check new validations
                if (_displayName != _oldUser.VisualName)
                {
                    var u = umgr.Users.FirstOrDefault(x => x.VisualName.Equals(_displayName, StringComparison.InvariantCultureIgnoreCase));
                    // The display name is checked against VisualName, ignoring case.
                    ErrorUserName = u != null;
                }

                if (_tagName != _oldUser.UserName)
                {
                    if (string.IsNullOrEmpty(_tagName))
                    {
                        // An empty tag name is flagged directly, with no lookup.
                        ErrorTagName = true;
                    }
                    else
                    {
                        var u = umgr.Users.FirstOrDefault(x => x.UserName.Equals(_tagName, StringComparison.InvariantCultureIgnoreCase));
                        ErrorTagName = u != null;
                    }
                }

                CanSave = cs && !_errorTagName && !_errorUserName;
            }
            else
            {
                //check if error on username
                var u = umgr.Users.FirstOrDefault(x => x.UserName.Equals(_displayName, StringComparison.InvariantCultureIgnoreCase));
                // For a new user, the display name is compared with each existing UserName,
                // ignoring case.
                ErrorUserName = u != null;

                //check if error on tagname
                u = umgr.Users.FirstOrDefault(x => x.UserName.Equals(_tagName, StringComparison.InvariantCultureIgnoreCase));
                ErrorTagName = u != null;

                CanSave = cs && !_errorTagName && !_errorUserName;
            }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Pass null to create a new user. A non-null user must also be found in UserManager.Users
        /// by UserId; otherwise FirstOrDefault returns null and reading VisualName throws.
        /// </summary>
        public UserDetailsVm(HeliumUser user)
        {
            _oldUser = user;

            //load data for user (if any)
            if (user != null)
            {
                // This is set before the property assignments below, because each one runs
                // Validate, which reads _editMode and _oldUser.
                _editMode = true;

                _ = ServiceLocator.Instance.PasswordProvider;
                var u = ServiceLocator.Instance.UserManager.Users.FirstOrDefault(x => x.UserId == user.UserId);
                DisplayName = u.VisualName;
                TagName = u.UserName;
                // Both password entries start as the stored value, so they match and SaveUser's
                // comparison with the old password sees no change unless the user edits them.
                Password1 = u.Password;
                Password2 = u.Password;
            }
            else
            {
                //initialize
                Password1 = string.Empty;
                // Setting the passwords runs Validate once, so the error flags and CanSave have a
                // value before the user types anything.
                Password2 = string.Empty;
            }

            var p = new List<AccessRights>();

            UserPermissions userPermissions;
            if (_editMode)
            {
                // Edit mode loads the saved rights for this user's id.
                userPermissions = new GeneralBusiness().PopulateUserRights(user.UserId);

            }
            else
            {
                // A new user starts with every right granted.
                userPermissions = new UserPermissions
                {
                    CanAddUpdateLibrary = true,
                    CanMoveRenameAndDelete = true,
                    CanManageUsers = true,
                    CanEditPictures = true,
                    CanEditTags = true,
                    CanBackupRestore = true,
                    CanRunScripts = true,
                    CanAnalyseConvert = true,
                    CanUseMusicExplorerView = true,
                    CanUseReleasesView = true,
                    CanUseArtistsView = true,
                    CanUseLabelsView = true,
                    CanUseMyComputerView = true,
                    CanUseTracksView = true,
                    CanUsePlaylistsView = true,
                    CanUseGenresView = true,
                    CanUseYearsView = true,
                    CanUseStatisticsView = true,
                    CanUseSearchView = true
                };
            }

            // The Id values here are the keys GetPermissions uses; the display texts are not read
            // back.
            p.Add(new AccessRights { HasAccess = userPermissions.CanAddUpdateLibrary, Permission = "Add/Update Library", Id = 0 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanBackupRestore, Permission = "Backup/Restore", Id = 1 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanEditPictures, Permission = "Modify pictures", Id = 2 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanEditTags, Permission = "Edit tags/album collections", Id = 3 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanManageUsers, Permission = "Manage users", Id = 4 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanMoveRenameAndDelete, Permission = "Move, rename and delete items", Id = 5 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanRunScripts, Permission = "Run scripts", Id = 6 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanAnalyseConvert, Permission = "Analyse and convert files", Id = 7 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseMusicExplorerView, Permission = "Music Explorer view", Id = 8 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseReleasesView, Permission = "Releases view", Id = 9 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseArtistsView, Permission = "Artists view", Id = 10 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseLabelsView, Permission = "Labels view", Id = 11 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseMyComputerView, Permission = "My Computer view", Id = 12 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseTracksView, Permission = "Tracks view", Id = 13 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUsePlaylistsView, Permission = "Playlists view", Id = 14 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseGenresView, Permission = "Genres view", Id = 15 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseYearsView, Permission = "Years view", Id = 16 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseStatisticsView, Permission = "Statistics view", Id = 17 });
            p.Add(new AccessRights { HasAccess = userPermissions.CanUseSearchView, Permission = "Search view", Id = 18 });

            // The list is wrapped once, so toggling HasAccess on an entry changes the items in
            // place without replacing the collection.
            Permissions = new ObservableCollection<AccessRights>(p);
        }

        #endregion

        #region Get rights
        /// <summary>
        /// A new UserPermissions is built on every read from the current HasAccess flags, looked up
        /// by Id 0 to 18. Every one of those Ids must be present in Permissions.
        /// </summary>
        private UserPermissions GetPermissions => new UserPermissions
            {
                CanAddUpdateLibrary = Permissions.FirstOrDefault(x => x.Id == 0).HasAccess,
                CanBackupRestore = Permissions.FirstOrDefault(x => x.Id == 1).HasAccess,
                CanEditPictures = Permissions.FirstOrDefault(x => x.Id == 2).HasAccess,
                CanEditTags = Permissions.FirstOrDefault(x => x.Id == 3).HasAccess,
                CanManageUsers = Permissions.FirstOrDefault(x => x.Id == 4).HasAccess,
                CanMoveRenameAndDelete = Permissions.FirstOrDefault(x => x.Id == 5).HasAccess,
                CanRunScripts = Permissions.FirstOrDefault(x => x.Id == 6).HasAccess,
                CanAnalyseConvert = Permissions.FirstOrDefault(x => x.Id == 7).HasAccess,
                CanUseMusicExplorerView = Permissions.FirstOrDefault(x => x.Id == 8).HasAccess,
                CanUseReleasesView = Permissions.FirstOrDefault(x => x.Id == 9).HasAccess,
                CanUseArtistsView = Permissions.FirstOrDefault(x => x.Id == 10).HasAccess,
                CanUseLabelsView = Permissions.FirstOrDefault(x => x.Id == 11).HasAccess,
                CanUseMyComputerView = Permissions.FirstOrDefault(x => x.Id == 12).HasAccess,
                CanUseTracksView = Permissions.FirstOrDefault(x => x.Id == 13).HasAccess,
                CanUsePlaylistsView = Permissions.FirstOrDefault(x => x.Id == 14).HasAccess,
                CanUseGenresView = Permissions.FirstOrDefault(x => x.Id == 15).HasAccess,
                CanUseYearsView = Permissions.FirstOrDefault(x => x.Id == 16).HasAccess,
                CanUseStatisticsView = Permissions.FirstOrDefault(x => x.Id == 17).HasAccess,
                CanUseSearchView = Permissions.FirstOrDefault(x => x.Id == 18).HasAccess

            };
        #endregion

        /// <summary>
        /// This only overwrites a tag name that is already non-empty. For example, DisplayName
        /// "John Smith" with TagName "js" becomes "john smith". _displayName must not be null when
        /// this runs.
        /// </summary>
        public void UpdateTagName()
        {
            if (!string.IsNullOrEmpty(_tagName))
            {
                TagName = _displayName.ToLowerInvariant();
            }
        }

        #region Save user details
        /// <summary>
        /// Reads the current properties without checking CanSave.
        /// </summary>
        public void SaveUser()
        {
            var umgr = ServiceLocator.Instance.UserManager;
            var ip = ServiceLocator.Instance.PasswordProvider;
            var gb = new GeneralBusiness();

            //check if creating new user
            if (!_editMode)
            {
                //create new user
                var usr = new HeliumUser
                {
                    VisualName = DisplayName,
                    UserName = TagName,
                    Password = string.Empty,
                    IsDefault = false
                };

                // An empty password is stored as an empty string instead of being passed to
                // Encrypt.
                if (!string.IsNullOrEmpty(Password1))
                {
                    usr.Password = ip.Encrypt(Password1);
                }

                // The id returned here is used to store the new user's rights.
                var newid = gb.CreateUser(usr);

                //save permissions
                var up = GetPermissions;
                // The new user's rights are assigned to HeliumGlobal's active-user permissions
                // before they are saved.
                Helium.App.Models.HeliumGlobal.Instance.ActiveUserPermissions = up;
                gb.SaveUserRights(up, newid);
            }
            else
            {
                Boolean passwordChanged;
                //editing user
                var oldpass = _oldUser.Password;
                // The record is fetched again by id, and the edited values are written onto it.
                var usr = umgr.GetUserById(_oldUser.UserId);
                usr.VisualName = DisplayName;
                usr.UserName = TagName;
                // In edit mode the password is always passed through Encrypt, even when it is
                // empty.
                usr.Password = ip.Encrypt(Password1);

                // Compares the text in the first entry with _oldUser.Password as it was when the
                // dialog opened.
                passwordChanged = (Password1 != oldpass);

                // UpdateUser receives a new HeliumUser filled from usr by CopyFromTagUser,
                // together with the passwordChanged flag.
                var u = new HeliumUser();
                u.CopyFromTagUser(usr);

                gb.UpdateUser(u, passwordChanged);

                var up = GetPermissions;
                // The global permissions are replaced only when the edited user is the one
                // currently active.
                if (Helium.App.Models.HeliumGlobal.Instance.ActiveUserId == usr.UserId)
                {
                    Helium.App.Models.HeliumGlobal.Instance.ActiveUserPermissions = up;
                }
                gb.SaveUserRights(up, usr.UserId);
            }
        }

        #endregion
    }
}
