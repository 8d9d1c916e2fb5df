/*
 * Keeps a working set of files, each with a change flag, a database id, a position and a random
 * identifier, and builds temp-file paths from them. IMFileList owns a private list of IMFileItem
 * objects. Assign, AssignFrom, AddItemFromExisting and Clone all build new items by copying
 * fields, so two lists never share an item object. AddItem gives each new item a fresh Guid, the
 * next index and a set change flag. Invalidate clears every flag, so AnyChanges reports false
 * until an item is flagged again.
 */
using Helium.App.Models.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Helium.App.Models.Helpers
{
    public class IMFileItem
    {
        public bool IsChanged { get; set; }
        public int DatabaseId { get; set; }

        public string? Filename { get; set; }
        public string? Uid { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// When Filename is null or empty, the Uid is returned alone. Otherwise the base name is
        /// cut to its first 32 characters and joined to Uid with an underscore. Example:
        /// "C:\music\track.mp3" with Uid "abc" gives "track_abc".
        /// </summary>
        public string UniqueId
        {
            get
            {
                if (string.IsNullOrEmpty(Filename))
                    return Uid!;

                var fn = Path.GetFileNameWithoutExtension(Filename);
                var temp = fn.Length > 32 ? fn[..32] : fn;

                return temp + "_" + Uid;
            }
        }

        /// <summary>
        /// The three temp paths share UniqueId and the global TempPath and differ only by
        /// extension, so each item gets one temp file per kind.
        /// </summary>
        public string TempFilename
        {
            get
            {
                var key = UniqueId + ".id32";
                return Path.Combine(HeliumGlobal.Instance.TempPath, key);
            }
        }

        public string TempFilenameId3v1
        {
            get
            {
                var key = UniqueId + ".id31";
                return Path.Combine(HeliumGlobal.Instance.TempPath, key);
            }
        }

        public string TempFilenameLyrics32
        {
            get
            {
                var key = UniqueId + ".l32";
                return Path.Combine(HeliumGlobal.Instance.TempPath, key);
            }
        }

        /// <summary>
        /// A null Filename yields false, because File.Exists returns false for null.
        /// </summary>
        public static bool Exists(IMFileItem file)
        {
            return File.Exists(file.Filename);
        }
    }

    public class IMFileList
    {
        public List<IMFileItem> FileList => _fileList;
        
        private readonly List<IMFileItem> _fileList = [];
       
        /// <summary>
        /// Clears the list, then adds one new item per track in source order. Index counts up from
        /// 0, every item is marked changed and gets a fresh Guid. No duplicate check is made.
        /// </summary>
        public void Assign(List<HeliumTrack> source)
        {
            _fileList.Clear();
            var indexx = 0;

            foreach (HeliumTrack file in source)
            {
                _fileList.Add(new IMFileItem
                {
                    Filename = file.FullFilename,
                    DatabaseId = file.DetailId,
                    Index = indexx++,
                    IsChanged = true,
                    Uid = Guid.NewGuid().ToString()
                });
            }
        }

        /// <summary>
        /// Clears the list, then copies the other list's items field by field, keeping their Index,
        /// Uid and change flag.
        /// </summary>
        public void Assign(IMFileList source)
        {
            _fileList.Clear();

            foreach (IMFileItem file in source.FileList)
            {
                _fileList.Add(new IMFileItem
                {
                    Filename = file.Filename,
                    DatabaseId = file.DatabaseId,
                    Index = file.Index,
                    IsChanged = file.IsChanged,
                    Uid = file.Uid
                });
            }
        }

        /// <summary>
        /// Appends without clearing. With onlyChanged true (the default), only flagged items are
        /// copied, so the copied Index values may have gaps.
        /// </summary>
        public void AssignFrom(IMFileList source, bool onlyChanged=true)
        {
            foreach (IMFileItem file in source.FileList)
            {
                if (!onlyChanged || file.IsChanged)
                {
                    _fileList.Add(new IMFileItem
                    {
                        Filename = file.Filename,
                        DatabaseId = file.DatabaseId,
                        Index = file.Index,
                        IsChanged = file.IsChanged,
                        Uid = file.Uid
                    });
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one item is flagged, and false for an empty list.
        /// </summary>
        public bool AnyChanges
        {
            get
            {
                foreach (IMFileItem it in _fileList)
                {
                    if (it.IsChanged)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Also true for an empty list. Only a DatabaseId above zero counts as stored, so zero and
        /// negative ids both count as not in the database.
        /// </summary>
        public bool AllItemsAreNotInDatabase
        {
            get
            {
                foreach (IMFileItem it in _fileList)
                {
                    if (it.DatabaseId > 0)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Builds a new list on every read, in list order, and includes null filenames.
        /// </summary>
        public List<string?> Files
        {
            get
            {
                var filenames = new List<string?>();

                foreach (IMFileItem it in _fileList)
                {
                    filenames.Add(it.Filename);
                }

                return filenames;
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

        /// <summary>
        /// With duplicateCheck, a filename already present, compared ignoring case, is rejected and
        /// null is returned. Index is the current count: adding to a list of two items gives Index
        /// 2.
        /// </summary>
        public IMFileItem? AddItem(string filename, int id, bool duplicateCheck = true)
        {
            var mustAdd = true;

            if (duplicateCheck && _fileList.FirstOrDefault(x => x.Filename.Equals(filename, StringComparison.InvariantCultureIgnoreCase)) != null)
                mustAdd = false;

            if (mustAdd)
            {
                var item = new IMFileItem
                {
                    DatabaseId = id,
                    Filename = filename,
                    Uid = Guid.NewGuid().ToString(),
                    Index = _fileList.Count,
                    IsChanged = true
                };

                _fileList.Add(item);
                return item;
            }

            return null;
        }

        /// <summary>
        /// Needs at least one item, because RemoveAt(-1) throws on an empty list.
        /// </summary>
        public void RemoveLastItem()
        {
            _fileList.RemoveAt(_fileList.Count - 1);
        }

        /// <summary>
        /// Clears every change flag. Afterwards AnyChanges is false, and AssignFrom with
        /// onlyChanged copies nothing from this list.
        /// </summary>
        public void Invalidate()
        {
            foreach (IMFileItem file in _fileList)
            {
                file.IsChanged = false;
            }
        }

        /// <summary>
        /// The clone holds new item objects with copied fields, so changing flags on the clone
        /// leaves this list's items unchanged.
        /// </summary>
        public IMFileList Clone()
        {
            var result = new IMFileList();

            foreach (IMFileItem item in _fileList)
            {
                result.AddItemFromExisting(item);
            }

            return result;
        }

        public void Dump()
        {
            foreach (var file in _fileList)
            {
            }
        }
    }
}
