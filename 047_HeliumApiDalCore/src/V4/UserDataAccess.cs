/*
 * Reads and writes user accounts, their linked services and their permission text through an
 * injected data-access layer. Every SQL string comes from UserDataAccessSql, and all values are
 * passed as named DatabaseParameter entries. Passwords go through the injected provider's Encrypt
 * before they reach any query or comparison. User lookups share one private helper that maps
 * reader rows into User entities, while GetServices streams its rows lazily. Creating and deleting
 * a user each run a fixed sequence of statements against the user's rating, playlist and
 * permission data.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Dto;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.V4.Interfaces.Data;
using Streamer.Models.Api;

namespace Helium.Api.Dal.Core.V4
{
    /// <summary>
    /// A single set of methods implements both the V4 IUserDataAccess and the IUserDataAccess in
    /// Models.Interfaces.Data.
    /// </summary>
    public class UserDataAccess : IUserDataAccess, Models.Interfaces.Data.IUserDataAccess
    {
        #region private Properties

        /// <summary>
        /// Supplies connections, readers, scalar and non-query execution, and the typed column
        /// getters used by every method here.
        /// </summary>
        private readonly IDataAccessBase _dataAccess;
        /// <summary>
        /// Encrypt is called on every password before it is stored, matched or compared.
        /// </summary>
        private readonly IPasswordProvider _passwordProvider;

        #endregion

        #region Constructor

        /// <summary>
        /// main constructor
        /// </summary>
        /// <param name="dataAccessBase"></param>
        /// <param name="passwordProvider"></param>
        public UserDataAccess(IDataAccessBase dataAccessBase, IPasswordProvider passwordProvider)
        {
            _dataAccess = dataAccessBase;
            _passwordProvider = passwordProvider;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.GetAll"/>
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Models.Entities.User> GetAll()
        {
            var query = UserDataAccessSql.GetAll();
            // No parameters are supplied for this query, so an empty list is passed.
            return GetUsersByQuery(query, new List<DatabaseParameter>());
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.GetById"/>
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Models.Entities.User GetById(int id)
        {
            var query = UserDataAccessSql.GetById();

            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid",id)
            };

            // The full list is built first, and FirstOrDefault returns null when no row matches
            // the id.
            return GetUsersByQuery(query, dictionary).FirstOrDefault();
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.Validate"/>
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public Models.Entities.User Validate(string username, string password)
        {
            // Null or empty credentials return null before any database access, which is the same
            // result as a failed match.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return null;
            }

            var dictionary = new List<DatabaseParameter>();

            dictionary.Add(new DatabaseParameter("@username", username));
            // The query receives the Encrypt output, not the raw password. A match therefore needs
            // Encrypt to return the same text it returned when the password was stored through
            // Add, Update or SetPassword.
            dictionary.Add(new DatabaseParameter("@password", _passwordProvider.Encrypt(password)));

            var query = UserDataAccessSql.Login();

            return GetUsersByQuery(query, dictionary).FirstOrDefault();
        }

        /// <summary>
        /// Opens one connection, runs the query and maps each row to a User. It returns an empty
        /// list when the reader is null or yields no rows, so callers never receive null.
        /// </summary>
        private List<Models.Entities.User> GetUsersByQuery(string query, List<DatabaseParameter> dbParams)
        {
            using (var connection = _dataAccess.GetConnection())
            {
                var rdr = _dataAccess.ExecuteReader(query, dbParams, connection);

                var list = new List<Models.Entities.User>();

                // A null reader is treated as no rows and skips the loop entirely.
                if (rdr != null)
                {
                    try
                    {
                        while (rdr.Read())
                        {
                            // Column positions are looked up by name on every row. The query must
                            // return User_ID, VisualName, UserName and DefaultUser, or GetOrdinal
                            // throws.
                            int colId = rdr.GetOrdinal("User_ID");
                            int colVisualName = rdr.GetOrdinal("VisualName");
                            int colUserName = rdr.GetOrdinal("UserName");
                            int colDefaultUser = rdr.GetOrdinal("DefaultUser");

                            // IsDefault is true only when the DefaultUser byte equals 1; any other
                            // value, for example 0 or 2, gives false.
                            var item =
                                new Models.Entities.User
                                {
                                    Id = _dataAccess.GetDbInteger(rdr, colId),
                                    DisplayName = _dataAccess.GetDbString(rdr, colVisualName),
                                    Username = _dataAccess.GetDbString(rdr, colUserName),
                                    IsDefault = _dataAccess.GetDbByte(rdr, colDefaultUser) == 1
                                };

                            list.Add(item);
                        }
                    }
                    finally
                    {
                        // Closing the reader in finally releases it even if a column read throws,
                        // and this happens before the using block disposes the connection.
                        rdr.Close();
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.GetServices"/>
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public IEnumerable<UserServiceEntity> GetServices(int userId)
        {
            var query = UserDataAccessSql.GetUserServices();

            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", userId)
            };

            // Because the method is an iterator, none of this code runs until the caller
            // enumerates the result. The connection then stays open across each yield and is
            // disposed only when enumeration ends or the enumerator is disposed.
            using (var connection = _dataAccess.GetConnection())
            {
                var rdr = _dataAccess.ExecuteReader(query, dbParams, connection);

                // A null reader produces an empty sequence rather than an error.
                if (rdr != null)
                {
                    try
                    {
                        while (rdr.Read())
                        {
                            int colType = rdr.GetOrdinal("Service_ID");
                            int colUserName = rdr.GetOrdinal("UserLogin");
                            int colPassword = rdr.GetOrdinal("UserPassword");
                            int colEmail = rdr.GetOrdinal("UserEmail");
                            int colData = rdr.GetOrdinal("ServiceOptions");
                            int colExtra = rdr.GetOrdinal("ExtraOption");
                            int colActive = rdr.GetOrdinal("InUse");

                            // Service_ID is cast straight to UserServiceType with no range check.
                            // Active is true only when InUse equals 1, and ExtraData keeps the raw
                            // integer.
                            var item =
                                new UserServiceEntity
                                {
                                    Type = (UserServiceType)_dataAccess.GetDbInteger(rdr, colType),
                                    Username = _dataAccess.GetDbString(rdr, colUserName),
                                    Password = _dataAccess.GetDbString(rdr, colPassword),
                                    Email = _dataAccess.GetDbString(rdr, colEmail),
                                    Data = _dataAccess.GetDbString(rdr, colData),
                                    ExtraData = _dataAccess.GetDbInteger(rdr, colExtra),
                                    Active = _dataAccess.GetDbInteger(rdr, colActive) == 1
                                };

                            yield return item;
                        }
                    }
                    finally
                    {
                        rdr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.SetPassword"/>
        /// </summary>
        /// <param name="password"></param>
        /// <param name="userId"></param>
        public void SetPassword(string password, int userId)
        {
            // The new password is encrypted before it is written, in the same way Validate
            // encrypts before matching.
            var encrypPassword = _passwordProvider.Encrypt(password);
            var query = UserDataAccessSql.UpdatePassword();
            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@password",encrypPassword),
                new DatabaseParameter("@userid",userId),
            };

            _dataAccess.ExecuteNonQuery(query, dictionary);
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.HasDefaultPassword"/>
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool HasDefaultPassword(int userId)
        {
            var query = UserDataAccessSql.HasDefaultPassword();

            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid",userId)
            };

            // Reads the stored password value as a single string for the given user.
            var result = _dataAccess.ExecuteScalarAsString(query, dictionary);

            var encP = _passwordProvider.Encrypt("admin");

            // This is an ordinal string comparison against the encrypted form of the literal
            // "admin". The result is true only if the stored text is exactly what Encrypt returns
            // for that literal.
            return result.Equals(encP);
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.Add"/>
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public int Add(NewUserRequest user)
        {
            var query = UserDataAccessSql.Add();

            // The password is encrypted before the insert, so Validate can later match it.
            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@visualname", user.DisplayName),
                new DatabaseParameter("@username", user.Username),
                new DatabaseParameter("@userpassword", _passwordProvider.Encrypt(user.Password))
            };

            //insert user
            var userId = _dataAccess.ExecuteQueryWithRowIdResult(query, dictionary);

            //add default ratings
            query = UserDataAccessSql.AddRatingsForUser();

            // The insert's three parameters are cleared and replaced by the new row id. All four
            // following statements share that id as @userid.
            dictionary.Clear();
            dictionary.Add(new DatabaseParameter("@userid", userId));

            _dataAccess.ExecuteNonQuery(query, dictionary);

            //add default album ratings
            query = UserDataAccessSql.AddAlbumRatingsForUser();

            _dataAccess.ExecuteNonQuery(query, dictionary);

            //add default artist ratings
            query = UserDataAccessSql.AddArtistRatingsForUser();

            _dataAccess.ExecuteNonQuery(query, dictionary);

            //add default playlist
            query = UserDataAccessSql.AddPlaylistForUser();

            _dataAccess.ExecuteNonQuery(query, dictionary);

            // Returns the row id from the insert. The four follow-up statements run one after
            // another and their results are not checked.
            return userId;
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.Update"/>
        /// </summary>
        /// <param name="user"></param>
        public void Update(UserDto user)
        {
            var queryWithoutPassword = UserDataAccessSql.UpdateUserWithoutPassword();

            var queryWithPassword = UserDataAccessSql.UpdateUserWithPassword();

            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@visualname", user.DisplayName),
                new DatabaseParameter("@username", user.Username),
                new DatabaseParameter("@userid", user.Id)
            };

            // A null or empty Password keeps the stored password. The query without a password
            // column runs, and the method returns early.
            if(String.IsNullOrEmpty(user.Password))
            {
                _dataAccess.ExecuteNonQuery(queryWithoutPassword, dictionary);

                return;
            }

            // @userpassword is added only on this path, so the query that leaves the password
            // unchanged never receives it.
            dictionary.Add(new DatabaseParameter("@userpassword", _passwordProvider.Encrypt(user.Password)));

            _dataAccess.ExecuteNonQuery(queryWithPassword, dictionary);
        }

        /// <summary>
        /// implementation of <see cref="IUserDataAccess.Delete"/>
        /// </summary>
        /// <param name="userId"></param>
        public void Delete(int userId)
        {
            // Deletes the user's artist ratings, album ratings, ratings, playlists, the user row
            // and finally the permissions row, in that order. All six statements reuse the same
            // single @userid parameter list.
            var query = UserDataAccessSql.DeleteFromArtistRating();

            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", userId)
            };

            _dataAccess.ExecuteNonQuery(query, dictionary);

            query = UserDataAccessSql.DeleteFromAlbumRating();

            _dataAccess.ExecuteNonQuery(query, dictionary);

            query = UserDataAccessSql.DeleteFromRating();

            _dataAccess.ExecuteNonQuery(query, dictionary);

            query = UserDataAccessSql.DeleteFromPlaylists();

            _dataAccess.ExecuteNonQuery(query, dictionary);

            query = UserDataAccessSql.DeleteFromUsers();

            _dataAccess.ExecuteNonQuery(query, dictionary);

            query = UserDataAccessSql.DeleteFromPermissions();

            _dataAccess.ExecuteNonQuery(query, dictionary);
        }

        /// <summary>
        /// Returns the permissions text stored for the user as a single scalar string.
        /// </summary>
        public string GetUserPermissions(int userId)
        {
            var query = UserDataAccessSql.GetUserPermissions();

            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", userId)
            };

            return _dataAccess.ExecuteScalarAsString(query, dictionary);
        }

        public void UpdateUserPermissions(int userId, string userPermissions)
        {
            var query = UserDataAccessSql.UpdateUserPermissions();

            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@templatedata", userPermissions),
                new DatabaseParameter("@userid", userId)
            };

            _dataAccess.ExecuteNonQuery(query, dictionary);
        }

        /// <summary>
        /// Takes the same two parameters as UpdateUserPermissions but runs the AddUserPermissions
        /// statement instead.
        /// </summary>
        public void AddUserPermissions(int userId, string userPermissionsJson)
        {
            var query = UserDataAccessSql.AddUserPermissions();

            var dictionary = new List<DatabaseParameter>
            {
                new DatabaseParameter("@templatedata", userPermissionsJson),
                new DatabaseParameter("@userid", userId)
            };

            _dataAccess.ExecuteNonQuery(query, dictionary);
        }

        #endregion
    }
}
