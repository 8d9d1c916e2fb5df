/*
 * Contract for looking up TagUser entries by numeric id, list index or name, or getting a default
 * one, with Populate taking a sequence of TagUser values.
 */
using System;
using ZalreLia.Abstractions.Models;
using System.Collections.Generic;

namespace ZalreLia.Abstractions.Interfaces
{
    public interface IUserManager
    {
        TagUser GetUserById(Int32 id);
        int GetUserIndexByUserID(Int32 userId);
        TagUser GetUserByIndex(int idx);
        TagUser GetDefaultUser();

        List<TagUser> Users { get; }
        int GetDefaultUserIndex { get; }
        int GetUserIndexByUserName(string name);
        int GetUserIndexByUserNameMapped(string name);
        void Populate(IEnumerable<TagUser> users);
    }
}
