/*
 * Keeps an ordered list of file items and fills it either by copying from another list or by
 * adding new files. Copies are new item objects with the same field values, Uid included, so a
 * copy and its source point at the same temp files. Summary properties report changed and database
 * state across all items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Models.Helpers
{
    public class IMFileList
    {
        /// <summary>
        /// Returns the live backing list, so callers can modify it directly.
        /// </summary>
        public List<IMFileItem> FileList { get => _fileList; }

        public void Assign(IMFileList source)
        {
            // Replaces the whole content; unlike AssignFrom, the old items are dropped first.
            _fileList.Clear();
            foreach (IMFileItem file in source.FileList)
            {
                _fileList.Add(new IMFileItem
                    {
                        Filename = file.Filename,
                        DatabaseId = file.DatabaseId,
                        Index = file.Index,
                        IsChanged = file.IsChanged,
                        Uid = file.Uid,
                    });
            }
        }

        /// <summary>
        /// Use this method if you don't want to override all data and just assign changes.
        /// One idea here is to not overwrite already edited files if you just reloads your files in memory
        /// </summary>
        /// <param name="source"></param>
        public void AssignFrom(IMFileList source, bool onlyChanged = true)
        {
            // Appends to the current items without clearing them and without comparing filenames.
            foreach (IMFileItem file in source.FileList)
            {
                bool shouldBeCopied = !onlyChanged || file.IsChanged;
                if (shouldBeCopied)
                {
                    _fileList.Add(new IMFileItem
                    {
                        Filename = file.Filename,
                        DatabaseId = file.DatabaseId,
                        Index = file.Index,
                        IsChanged = file.IsChanged,
                        Uid = file.Uid,
                    });
                }
            }
        }

        public bool AnyChanges
        {
            get
            {
                foreach (IMFileItem file in _fileList)
                {
                    // Stops at the first changed item; an empty list reports no changes.
                    if (file.IsChanged) return true;
                }

                return false;
            }
        }

        public bool AllItemsAreNotInDatabase
        {
            get
            {
                foreach (IMFileItem file in _fileList)
                {
                    // Only a positive DatabaseId counts as stored, and an empty list returns true.
                    if (file.DatabaseId > 0) return false;
                }

                return true;
            }
        }

        public List<string> Files
        {
            get
            {
                var files = new List<string>();
                foreach (var item in _fileList)
                    files.Add(item.Filename);

                return files;
            }
        }

        public void AddItemFromExisting(IMFileItem source)
        {
            _fileList.Add(new IMFileItem
            {
                Filename = source.Filename,
                IsChanged = source.IsChanged,
                DatabaseId = source.DatabaseId,
                Index = source.Index,
                Uid = source.Uid
            });
        }

        public IMFileItem AddItem(string filename, int id, bool duplicateCheck = true)
        {
            var canAdd = true;
            if (duplicateCheck)
            {
                // Duplicate filenames are matched ignoring case; a match makes the method return
                // null instead of an item.
                var hasItem = _fileList.FirstOrDefault(x => x.Filename.Equals(filename, StringComparison.InvariantCultureIgnoreCase));
                if (hasItem != null) canAdd = false;
            }

            if (canAdd)
            {
                // A new item is marked changed, gets a fresh GUID as its Uid, and takes the
                // current count as its Index; the third file added to an empty list gets Index 2.
                var item = new IMFileItem { DatabaseId = id, Filename = filename, Uid = Guid.NewGuid().ToString(), Index = _fileList.Count, IsChanged = true };
                _fileList.Add(item);
                return item;
            }

            return null;
        }

        public void RemoveLastItem()
        {
            // On an empty list this throws ArgumentOutOfRangeException, because the index is -1.
            _fileList.RemoveAt(_fileList.Count - 1);
        }
        
        private readonly List<IMFileItem> _fileList = new List<IMFileItem>();
    }
}
