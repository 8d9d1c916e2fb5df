using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;

namespace Helium.Api.Dal.Core
{
    /// <summary>
    /// Browses the library by the folders its tracks are stored in. A root folder is the first
    /// segment of a stored path ("C:\" or "\\server\", "/music/" on Linux); the folders under a
    /// path are the next segments of the stored paths below it. Folder paths come back in the form
    /// the tracks' paths are stored (with or without a closing separator), so they select the
    /// folder's tracks as they are.
    /// </summary>
    public class FolderDataAccess : IFolderDataAccess
    {
        private static readonly char[] Separators = { '\\', '/' };

        private readonly IDataAccessBase _dataAccessBase;

        public FolderDataAccess(IDataAccessBase dataAccessBase)
        {
            _dataAccessBase = dataAccessBase;
        }

        public List<Folder> GetRootFolders()
        {
            var folders = new List<Folder>();
            foreach (var path in ReadPaths(FolderDataAccessSql.GetRoots()))
            {
                var start = 0;
                while (start < path.Length && Array.IndexOf(Separators, path[start]) >= 0)
                    start++;
                var end = path.IndexOfAny(Separators, start);
                var root = end < 0 ? path : path.Substring(0, end + 1);
                AddFolder(folders, root, path);
            }
            return folders;
        }

        public List<Folder> GetFoldersByPath(string path)
        {
            var folders = new List<Folder>();
            if (string.IsNullOrEmpty(path))
                return folders;

            var parent = path.TrimEnd(Separators);
            foreach (var stored in ReadPaths(FolderDataAccessSql.GetSubFolders(parent)))
            {
                if (stored.Length <= parent.Length + 1 || Array.IndexOf(Separators, stored[parent.Length]) < 0)
                    continue;
                var end = stored.IndexOfAny(Separators, parent.Length + 1);
                var folder = end < 0 ? stored : stored.Substring(0, end + 1);
                AddFolder(folders, folder, stored);
            }
            return folders;
        }

        /// <summary>
        /// Adds the folder once; it ends with a separator only when the stored path does.
        /// </summary>
        private static void AddFolder(List<Folder> folders, string folder, string storedPath)
        {
            var trimmed = folder.TrimEnd(Separators);
            var separator = folder.Length > trimmed.Length ? folder[folder.Length - 1] : '\0';
            var storedWithSeparator = storedPath.Length > 0 && Array.IndexOf(Separators, storedPath[storedPath.Length - 1]) >= 0;
            var folderPath = storedWithSeparator && separator != '\0' ? trimmed + separator : trimmed;
            if (trimmed.Length == 0)
                folderPath = folder;
            if (folders.Any(f => string.Equals(f.Path, folderPath, StringComparison.OrdinalIgnoreCase)))
                return;

            var name = trimmed.Length == 0 ? folder : trimmed.Substring(trimmed.LastIndexOfAny(Separators) + 1);
            folders.Add(new Folder { Name = name.Length == 0 ? trimmed : name, Path = folderPath });
        }

        private List<string> ReadPaths(string query)
        {
            var paths = new List<string>();
            using (var connection = _dataAccessBase.GetConnection())
            using (DbDataReader reader = _dataAccessBase.ExecuteReader(query, connection))
            {
                while (reader.Read())
                    paths.Add(_dataAccessBase.GetDbString(reader, 0));
            }
            return paths;
        }
    }
}
