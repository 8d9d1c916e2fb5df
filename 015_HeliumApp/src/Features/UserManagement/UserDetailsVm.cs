/*
 * Backs a form for creating a new user or editing an existing one: names, a password typed twice,
 * an avatar and a fixed list of permission rows. The constructor chooses the mode from whether a
 * user is passed. In edit mode it loads the stored names, password, avatar and rights through the
 * service locator and GeneralBusiness; in create mode every permission starts granted. Each setter
 * for DisplayName, TagName, Password1 and Password2 reruns Validate, which sets the error flags
 * and CanSave against the user manager's user list. The avatar commands change only local state;
 * nothing is written until SaveUser creates or updates the user, stores the rights read from
 * Permissions and then applies any avatar change.
 */
using Helium.Business;
using Helium.App.Dal;
using Helium.Core.Utils;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Helium.App.Features.UserManagement
{
    /// <summary>
    /// Every settable public property raises change notification each time it is set, even when the
    /// value is unchanged; the private AvatarRemoved flag raises none.
    /// </summary>
    public class UserDetailsVm : ViewModelBase
    {
        /// <summary>
        /// Holds one row per permission, with Ids 0 to 18 assigned in the constructor;
        /// GetPermissions finds each flag by these Ids, so every Id must stay present.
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

        /// <summary>
        /// Avatar brush, recomputed whenever InitialChar is set.
        /// </summary>
        private SolidColorBrush _color;
        public SolidColorBrush Color
        {
            get => _color;
            set
            {
                _color = value;
                OnPropertyChanged(() => Color);
            }
        }

        public RelayCommand ChangeAvatarCommand { get; }
        public RelayCommand RemoveAvatarCommand { get; }

        /// <summary>
        /// Tracks whether an avatar is shown; the constructor sets it from storage and the avatar
        /// commands set it locally.
        /// </summary>
        private bool _hasAvatar;
        public bool HasAvatar
        {
            get => _hasAvatar;
            set
            {
                _hasAvatar = value;
                OnPropertyChanged(() => HasAvatar);
            }
        }

        /// <summary>
        /// Image bytes for display; they come from storage at construction or from the chosen file,
        /// and are null after removal.
        /// </summary>
        private byte[] _avatarImage;
        public byte[] AvatarImage
        {
            get => _avatarImage;
            set
            {
                _avatarImage = value;
                OnPropertyChanged(() => AvatarImage);
            }
        }

        /// <summary>
        /// Mirrors DisplayName and is set at the end of the DisplayName setter, after validation
        /// has run.
        /// </summary>
        private string _visualName;
        public string VisualName
        {
            get => _visualName;
            set
            {
                _visualName = value;
                OnPropertyChanged(() => VisualName);
            }
        }

        private string _displayName;
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
                // An empty or null name leaves InitialChar, and therefore Color, at its previous
                // value.
                if (!string.IsNullOrEmpty(_displayName))
                {
                    InitialChar = char.ToUpperInvariant(_displayName[0]).ToString();
                }
                // Validation runs on every name change, including the assignments made in the
                // constructor.
                Validate();

                VisualName = _displayName;
            }
        }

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

        private string _initialChar;
        public string InitialChar
        {
            get => _initialChar;
            set
            {
                _initialChar = value;
                OnPropertyChanged(() => InitialChar);
                // The brush comes from the full display name, not from the single character.
                // Setting InitialChar after _displayName is stored means the current name is used.
                Color = GeneralAppHelpers.GetAvatarBrush(_displayName);
            }
        }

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

        /// <summary>
        /// Enables saving; it is written only by Validate.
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

        /// <summary>
        /// Set when the entered display name collides with another user; Validate sets it.
        /// </summary>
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

        /// <summary>
        /// Set when the tag name collides with another user or, in edit mode, when it was cleared.
        /// </summary>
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

        /// <summary>
        /// True when the two password fields differ or either is null.
        /// </summary>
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

        /// <summary>
        /// Path of the newly chosen avatar file. It is empty after removal and null until a file is
        /// picked.
        /// </summary>
        private string _changedAvatar;
        public string ChangedAvatar
        {
            get => _changedAvatar;
            set
            {
                _changedAvatar = value;
                OnPropertyChanged(() => ChangedAvatar);
            }
        }

        /// <summary>
        /// Set by the remove command and cleared by the change command. UploadAvatar checks it
        /// before anything else.
        /// </summary>
        private bool AvatarRemoved { get; set; }

        /// <summary>
        /// True only when the constructor received a non-null user.
        /// </summary>
        private readonly bool _editMode;
        /// <summary>
        /// The user passed to the constructor. Its names let Validate skip duplicate checks when
        /// they are unchanged, and its id and password are used by SaveUser.
        /// </summary>
        private readonly HeliumUser _oldUser;

        /// <summary>
        /// Recomputes ErrorPassword, ErrorUserName, ErrorTagName and CanSave from the current
        /// backing fields. Because every field setter calls it, intermediate states during
        /// construction can show errors until the last field is assigned.
        /// </summary>
        private void Validate()
        {
            var um = ServiceLocator.Instance.UserManager;
            // Example: name "Anna", tag "anna", passwords "x" and "x" gives true; a null password
            // on either side gives false.
            var combosAreValid = !string.IsNullOrEmpty(_displayName) &&
                                 !string.IsNullOrEmpty(_tagName) &&
                                 _password1 != null &&
                                 _password2 != null &&
                                 _password1.Equals(_password2, StringComparison.CurrentCulture);
            // Null passwords count as a mismatch. The create-mode constructor starts both as empty
            // strings so the flag clears.
            if (_password1 != null && _password2 != null)
            {
                ErrorPassword = !_password1.Equals(_password2, StringComparison.CurrentCulture);
            }
            else
            {
                ErrorPassword = true;
            }

            // Edit mode compares against other users only when a name differs from the stored one,
            // so keeping a user's own names never reports a collision with that user.
            if (_editMode)
            {
                _errorTagName = false;
                _errorUserName = false;

                // The display name is matched against existing VisualName values, ignoring case.
                if (_displayName != _oldUser.VisualName)
                {
                    var user = um.Users.FirstOrDefault(x => x.VisualName.Equals(_displayName, StringComparison.InvariantCultureIgnoreCase));
                    ErrorUserName = user != null;
                }

                // A cleared tag name is an error here. Otherwise the tag is matched against
                // existing UserName values, ignoring case.
                if (_tagName != _oldUser.UserName)
                {
                    if (string.IsNullOrEmpty(_tagName))
                    {
                        ErrorTagName = true;
                    }
                    else
                    {
                        var user = um.Users.FirstOrDefault(x => x.UserName.Equals(_tagName, StringComparison.InvariantCultureIgnoreCase));
                        ErrorTagName = user != null;
                    }
                }
                // Saving requires filled names, matching passwords and no collision.
                CanSave = combosAreValid && !_errorTagName && !_errorUserName;
            }
            else
            {
                // In create mode, each entered name is matched against existing UserName values,
                // ignoring case, and any match sets the corresponding error flag.
                var user = um.Users.FirstOrDefault(x => x.UserName.Equals(_displayName, StringComparison.InvariantCultureIgnoreCase));
                ErrorUserName = user != null;

                var user2 = um.Users.FirstOrDefault(x => x.UserName.Equals(_tagName, StringComparison.InvariantCultureIgnoreCase));
                ErrorTagName = user2 != null;

                CanSave = combosAreValid && !_errorTagName && !_errorUserName;
            }
        }

        /// <summary>
        /// Order matters. _oldUser and _editMode are assigned before the name setters run, because
        /// those setters call Validate, which reads both fields.
        /// </summary>
        public UserDetailsVm(HeliumUser user)
        {
            // The avatar bytes are fetched only when storage reports that the user has one; a null
            // user yields no avatar.
            HasAvatar = GetHasAvatar(user);
            if (_hasAvatar)
            {
                AvatarImage = GetAvatar(user);
            }

            _oldUser = user;

            if (user != null)
            {
                _editMode = true;
                var tagUser = ServiceLocator.Instance.UserManager.Users.FirstOrDefault(x => x.UserId == user.UserId);
                // Fields are filled from the user manager's copy found by UserId. If no match is
                // found, they stay null and CanSave stays false.
                if (tagUser != null)
                {
                    DisplayName = tagUser.VisualName;
                    TagName = tagUser.UserName;
                    // Both password fields receive the stored password, so they match and
                    // ErrorPassword clears.
                    Password1 = tagUser.Password;
                    Password2 = tagUser.Password;
                }
            }
            else
            {
                // Empty strings, not null, so a new user starts with matching passwords.
                Password1 = string.Empty;
                Password2 = string.Empty;
            }

            var accessRights = new List<AccessRights>();

            UserPermissions userPermissions;
            // Existing users load their saved rights by id.
            if (_editMode && user != null)
            {
                var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
                userPermissions = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator).PopulateUserRights(user.UserId);
            }
            else
            {
                // A new user starts with every permission granted.
                userPermissions = new UserPermissions()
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
                    CanUseSearchView = true,
                };
            }

            // The rows are built in a fixed order. Each Id is the key that GetPermissions uses to
            // map the row back to its UserPermissions flag, and each label is the text shown for
            // that row.
            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanAddUpdateLibrary,
                Permission = "Add/Update Library",
                Id = 0
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanBackupRestore,
                Permission = "Backup/Restore",
                Id = 1
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanEditPictures,
                Permission = "Modify pictures",
                Id = 2
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanEditTags,
                Permission = "Edit tags/album collections",
                Id = 3
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanManageUsers,
                Permission = "Manage users",
                Id = 4
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanMoveRenameAndDelete,
                Permission = "Move, rename and delete items",
                Id = 5
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanRunScripts,
                Permission = "Run scripts",
                Id = 6
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanAnalyseConvert,
                Permission = "Analyse and convert files",
                Id = 7
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseMusicExplorerView,
                Permission = "Music Explorer view",
                Id = 8
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseReleasesView,
                Permission = "Releases view",
                Id = 9
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseArtistsView,
                Permission = "Artists view",
                Id = 10
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseLabelsView,
                Permission = "Labels view",
                Id = 11
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseMyComputerView,
                Permission = "My Computer view",
                Id = 12
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseTracksView,
                Permission = "Tracks view",
                Id = 13
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUsePlaylistsView,
                Permission = "Playlists view",
                Id = 14
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseGenresView,
                Permission = "Genres view",
                Id = 15
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseYearsView,
                Permission = "Years view",
                Id = 16
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseStatisticsView,
                Permission = "Statistics view",
                Id = 17
            });

            accessRights.Add(new AccessRights()
            {
                HasAccess = userPermissions.CanUseSearchView,
                Permission = "Search view",
                Id = 18
            });

            // The rows are wrapped in one ObservableCollection. HasAccess edits on the rows are
            // read back by GetPermissions at save time.
            Permissions = new ObservableCollection<AccessRights>(accessRights);

            ChangeAvatarCommand = new RelayCommand(_ =>
            {
                // The file picker accepts png, jpg, jpeg and bmp images and starts in the user's
                // Pictures folder.
                var dialog = new RadOpenFileDialog
                {
                    Filter = "Image Files (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
                };

                // Show the Open File Dialog box 
                var result = dialog.ShowDialog();

                // Process open file dialog box results
                if (result == true)
                {
                    var filename = dialog.FileName;

                    ChangedAvatar = filename;
                    // The bytes are read now for preview and read again from the same path in
                    // UploadAvatar at save time. Clearing AvatarRemoved undoes an earlier removal
                    // in the same session.
                    AvatarImage = ConvertImageToBytes(ChangedAvatar);
                    AvatarRemoved = false;
                    HasAvatar = true;
                }
            });

            RemoveAvatarCommand = new RelayCommand(_ =>
            {
                // Removal is only recorded locally. UploadAvatar deletes the stored avatar when
                // the user is saved.
                ChangedAvatar = string.Empty;
                AvatarImage = null;
                HasAvatar = false;
                AvatarRemoved = true;
            });
        }

        /// <summary>
        /// Asks storage whether the user has an avatar; returns false for a null user, which is the
        /// create mode case.
        /// </summary>
        private bool GetHasAvatar(HeliumUser user)
        {
            if (user == null) return false;

            var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
            var hasAvatar = GeneralBusiness
                .GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(),
                    ServiceLocator.Instance.Log, fromGenerator).UserHasAvatar(user.UserId);
            return hasAvatar;
        }

        /// <summary>
        /// Loads the stored avatar bytes for the user, or returns null when no user is given.
        /// </summary>
        private byte[] GetAvatar(HeliumUser user)
        {
            if (user == null) return null;

            var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
            var avatar = GeneralBusiness
                .GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(),
                    ServiceLocator.Instance.Log, fromGenerator).GetUserAvatar(user.UserId);
            return avatar;
        }

        /// <summary>
        /// Builds a fresh UserPermissions on every read by finding each row by Id. A missing Id
        /// would make FirstOrDefault return null and the HasAccess read would throw.
        /// </summary>
        private UserPermissions GetPermissions => new UserPermissions()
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

        /// <summary>
        /// Replaces the tag name with the lower-cased display name, for example "Anna" becomes
        /// "anna", but only when a tag name is already present. The TagName setter then
        /// revalidates.
        /// </summary>
        public void UpdateTagName()
        {
            if (!string.IsNullOrEmpty(_tagName))
            {
                TagName = _displayName.ToLowerInvariant();
            }
        }

        /// <summary>
        /// Persists the form state. A new user is created first so that its returned id can key the
        /// rights and the avatar. An existing user is updated in place. Rights are saved after the
        /// user record in both branches.
        /// </summary>
        public void SaveUser()
        {
            var um = ServiceLocator.Instance.UserManager;
            var encrProvider = ServiceLocator.Instance.PasswordProvider;
            var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
            var gb = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);

            // Save user details
            if (!_editMode)
            {
                // A new user is never marked as default. The password stays an empty string unless
                // one was entered, in which case it is stored encrypted.
                var newUser = new HeliumUser
                {
                    VisualName = DisplayName,
                    UserName = TagName,
                    Password = "",
                    IsDefault = false
                };
                if (!string.IsNullOrEmpty(Password1))
                {
                    newUser.Password = encrProvider.Encrypt(Password1);
                }
                // The id returned by CreateUser is used for the rights and the avatar that follow.
                var userId = gb.CreateUser(newUser);

                var p = GetPermissions;
                gb.SaveUserRights(p, userId);

                UploadAvatar(gb, userId);
            }
            else
            {
                // The password held by the user passed to the constructor, used only to decide
                // passwordWasChanged.
                var oldPassword = _oldUser.Password;

                var user = um.GetUserById(_oldUser.UserId);
                user.VisualName = DisplayName;
                user.UserName = TagName;
                user.Password = encrProvider.Encrypt(Password1);

                // The field text is compared with that stored value. If the field still holds the
                // loaded value, this is false.
                var passwordWasChanged = Password1 != oldPassword;

                // The update is sent as a separate HeliumUser copied from the user manager's
                // instance.
                var updateUser = new HeliumUser();
                updateUser.CopyFromTagUser(user);
                gb.UpdateUser(updateUser, passwordWasChanged);

                var p = GetPermissions;
                // When the edited user is the one signed in, the global permissions are replaced
                // at once, so the current session uses the new rights without reloading.
                if (HeliumGlobal.Instance.ActiveUserId == user.UserId)
                {
                    HeliumGlobal.Instance.ActiveUserPermissions = p;
                }
                gb.SaveUserRights(p, user.UserId);
                UploadAvatar(gb, user.UserId);
            }
        }

        /// <summary>
        /// Applies the pending avatar change for the given user id. Removal wins over a chosen
        /// file; with neither, nothing happens.
        /// </summary>
        private void UploadAvatar(GeneralBusiness gb, int userId)
        {
            if (AvatarRemoved)
            {
                // After the stored avatar is deleted, an AvatarRemovedEvent is published through
                // the event aggregator.
                gb.RemoveAvatar(userId);
                ServiceLocator.Instance.EventAggregator.Publish(new AvatarRemovedEvent());
                return;
            }
            // No file was chosen in this session, for example when only names or rights changed,
            // so the stored avatar is left as is.
            if (string.IsNullOrEmpty(_changedAvatar)) return;
            // The file may have been moved or deleted after it was picked. In that case an error
            // box is shown and the avatar is not uploaded, but the user and rights are already
            // saved.
            if (!File.Exists(_changedAvatar))
            {
                MessageBox.Show("The selected avatar file does not exist.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var avatar = ConvertImageToBytes(_changedAvatar);
            gb.UploadAvatar(avatar, userId);
            // Published only after a successful upload.
            ServiceLocator.Instance.EventAggregator.Publish(new AvatarChangedEvent());
        }

        /// <summary>
        /// Reads the whole file into memory; File.ReadAllBytes throws if the path is missing or
        /// unreadable.
        /// </summary>
        public static byte[] ConvertImageToBytes(string imagePath)
        {
            return File.ReadAllBytes(imagePath);
        }
    }
}
