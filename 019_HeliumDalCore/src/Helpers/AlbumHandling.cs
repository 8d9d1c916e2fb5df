/*
 * Groups scanned file items into album items and gives each album a cover picture. ProcessFileList
 * drives the work. It sorts the files by directory and uses FindAlbumByNameAndPath to link each
 * file to an existing album or to a new one. It then merges neighbouring albums that
 * FileSystemHelper treats as the same path and name, sets "Various Artists" where a new album's
 * files disagree, and folds new albums into Unchanged ones at the same path. Finally it picks
 * pictures from disc and from tags. Files and albums are tied through AlbumGuid, plus AlbumId for
 * existing albums, and both lists the caller passes in are changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils;

namespace Helium.Dal.Core.Helpers
{
    public class AlbumHandling
    {
        /// <summary>
        /// Receives debug progress markers and errors, such as over-long picture paths and
        /// exceptions from album lookups.
        /// </summary>
        private readonly IImLog _log;

        private readonly IAlbumHandlingHelpers _albumHandlingHelpers;

        public AlbumHandling(IImLog log, IAlbumHandlingHelpers albumHandlingHelpers)
        {
            _log = log;
            _albumHandlingHelpers = albumHandlingHelpers;
        }


        #region AlbumHandling


        /// <summary>
        ///     Finds album by filename and path
        /// </summary>
        /// <param name="file"></param>
        /// <param name="albums"></param>
        /// <param name="sc">String comparison type</param>
        /// <returns></returns>
        public AddAlbumItem FindAlbumByNameAndPath(AddFileItem file, List<AddAlbumItem> albums, StringComparison sc)
        {
            // Makes four passes in order, each requiring AlbumName to equal file.Album under sc,
            // and returns the first album hit: path equal to file.Path, then equal to
            // file.OriginalPath, then album path plus a backslash equal to file.Path, then the
            // album path after FileSystemHelper.GetShortenedCdPath equal to file.Path.
            AddAlbumItem tempItem;
            // A file with no album name first goes to an album whose name is exactly empty. A null
            // AlbumName does not match that test, and if no such album exists the name-and-path
            // passes below still run with the null or empty name.
            if (string.IsNullOrEmpty(file.Album))
            {
                var tempAlbumItem = albums.FirstOrDefault(a => a.AlbumName == string.Empty);
                if (tempAlbumItem != null) return tempAlbumItem;
            }
            var path = file.Path;
            tempItem = albums.FirstOrDefault(
                a =>
                    (string.Equals(a.AlbumName, file.Album, sc) &&
                     string.Equals(a.AlbumPath, path, sc)));
            if (tempItem == null)
            {
                // Lets a file whose Path differs from its OriginalPath still match an album
                // recorded under the OriginalPath.
                tempItem = albums.FirstOrDefault(
                    a =>
                        (string.Equals(a.AlbumName, file.Album, sc) &&
                         string.Equals(a.AlbumPath, file.OriginalPath, sc)));
            }
            if (tempItem == null)
            {
                // Example: an album stored with path C:\Music\X matches a file whose Path is
                // C:\Music\X\, because the album path is compared with a backslash appended.
                tempItem = albums.FirstOrDefault(
                    a =>
                        (string.Equals(a.AlbumName, file.Album, sc) &&
                         string.Equals(a.AlbumPath + "\\", file.Path, sc)));
            }
            if (tempItem == null)
            {
                // Last pass: the album path is run through GetShortenedCdPath and then compared
                // with the file path, so an album recorded under one path form can still be found
                // from the other.
                tempItem = albums.FirstOrDefault(
                    a =>
                        (string.Equals(a.AlbumName, file.Album, sc) &&
                         (string.Equals(FileSystemHelper.GetShortenedCdPath(a.AlbumPath), path, sc))));
            }
            // Null when no pass hits; ProcessFileList then creates a new album for the file.
            return tempItem;
        }

        /// <summary>
        ///     Find previous album item based on a start index
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="albums"></param>
        /// <returns></returns>
        public AddAlbumItem FindPreviousAlbumItem(int startIndex, List<AddAlbumItem> albums)
        {
            // Walks backwards from startIndex to 0, skipping indexes at or beyond albums.Count,
            // and returns the first album not flagged DeleteItem. It returns null if every earlier
            // item is flagged or startIndex is negative. ProcessFileList uses it so a candidate is
            // compared with the surviving album before it, not with one already merged away.
            for (var i = startIndex; i >= 0; i--)
            {
                if (i >= albums.Count) continue;
                var tempItem = albums[i];
                if (!tempItem.DeleteItem) return tempItem;
            }
            return null;
        }

        /// <summary>
        /// Find picture from list, if pictures located on album path, they will take presedence 
        /// </summary>
        /// <param name="albumPath"></param>
        /// <param name="picturesOnDisc"></param>
        /// <returns></returns>
        private string FindPicFileFromListByPath(string albumPath, IReadOnlyList<string> picturesOnDisc, AddAlbumItem sourceAlbum)
        {
            // albumPath is expected to end in a backslash, because each picture's directory gets
            // one appended before the case-insensitive comparison.
            var matches = new List<string>();

            foreach (var pic in picturesOnDisc)
            {
                // A picture path too long for Path.GetDirectoryName is logged and skipped, so one
                // bad path does not end the search.
                try
                {
                    var tempPath = FileSystemHelper.IncludeTrailingBackslash(System.IO.Path.GetDirectoryName(pic));
                    if (string.Equals(tempPath, albumPath, StringComparison.InvariantCultureIgnoreCase)) matches.Add(pic);
                }
                catch(System.IO.PathTooLongException)
                {
                    _log.Error("path too long: " + pic);
                }
            }

            // Second pass, run only when no picture lies directly in the album folder. Pictures in
            // a directory that FileSystemHelper.IsCDPath accepts are compared through their
            // shortened CD path, so the album can pick up artwork from such subfolders.
            if (matches.Count == 0)
            {
                foreach (var pic in picturesOnDisc)
                {
                    try
                    {
                        var tempPath = FileSystemHelper.IncludeTrailingBackslash(System.IO.Path.GetDirectoryName(pic));
                        if (FileSystemHelper.IsCDPath(FileSystemHelper.ExcludeTrailingBackslash(tempPath)))
                        {
                            tempPath = FileSystemHelper.GetShortenedCdPath(FileSystemHelper.ExcludeTrailingBackslash(tempPath));
                            tempPath = FileSystemHelper.IncludeTrailingBackslash(tempPath);
                            if (string.Equals(tempPath, albumPath, StringComparison.InvariantCultureIgnoreCase)) matches.Add(pic);
                        }
                    }catch (System.IO.PathTooLongException)
                    {
                        _log.Error("path too long: " + pic);
                    }
                }
            }

            // Preference order, all case-insensitive: a file name containing "AlbumArtist -
            // AlbumName"; then a full path containing "front" or "f-"; then "cover"; then
            // "folder"; otherwise the first match. Example: with matches ...\folder.jpg and
            // ...\Cover.png, the second is returned because "cover" is checked before "folder".
            // The later checks read the whole path, so a directory name containing "front" also
            // counts.
            if (matches.Count > 0)
            {
                const StringComparison sc = StringComparison.InvariantCultureIgnoreCase;
                var key = $"{sourceAlbum.AlbumArtist} - {sourceAlbum.AlbumName}";
                var locatedPicture = matches.FirstOrDefault(match => (System.IO.Path.GetFileName(match).IndexOf(key, sc) != -1));
                if (locatedPicture != null) return locatedPicture;
                locatedPicture = matches.FirstOrDefault(x => (x.IndexOf("front", sc) != -1) || (x.IndexOf("f-", sc) != -1));
                if (locatedPicture != null) return locatedPicture;
                locatedPicture = matches.FirstOrDefault(x => (x.IndexOf("cover", sc) != -1));
                if (locatedPicture != null) return locatedPicture;
                locatedPicture = matches.FirstOrDefault(x => (x.IndexOf("folder", sc) != -1));
                if (locatedPicture != null) return locatedPicture;
                return matches[0];
            }
            // An empty string, not null, signals no match; callers test the result with
            // string.IsNullOrEmpty.
            return string.Empty;
        }

        /// <summary>
        /// Find picture in addAlbumItem based on albumpath and album name
        /// </summary>
        /// <param name="album"></param>
        /// <param name="albumPath"></param>
        /// <param name="pictures"></param>
        /// <returns></returns>
        private string findPicFileFromListByItem(string album, string albumPath, List<AddAlbumItem> pictures)
        {
            // pictures holds album items that already carry a LocatedPicture from tag scanning.
            // The first item matching the wanted path and album name returns its picture.
            foreach (var item in pictures.ToArray())
            {
                // Both paths get a trailing backslash, so C:\A and C:\A\ compare equal; the names
                // also compare case-insensitively.
                var itemAlbumPath = FileSystemHelper.IncludeTrailingBackslash(item.AlbumPath);
                var wantedAlbumPath = FileSystemHelper.IncludeTrailingBackslash(albumPath);
                var sameAlbum = string.Equals(itemAlbumPath, wantedAlbumPath, StringComparison.InvariantCultureIgnoreCase)
                        && string.Equals(album, item.AlbumName, StringComparison.InvariantCultureIgnoreCase);

                if (sameAlbum) return item.LocatedPicture;
                // When the direct match fails and the item's path is a CD path, its shortened form
                // gets a backslash and is compared with albumPath as given. That comparison hits
                // only if albumPath already ends in a backslash, which HandlePictureFromTags
                // provides.
                if (FileSystemHelper.IsCDPath(itemAlbumPath))
                {
                    var tempPath = FileSystemHelper.GetShortenedCdPath(FileSystemHelper.ExcludeTrailingBackslash(itemAlbumPath));
                    tempPath = FileSystemHelper.IncludeTrailingBackslash(tempPath);
                    var cd = string.Equals(tempPath, albumPath, StringComparison.InvariantCultureIgnoreCase);
                    var ct = string.Equals(album, item.AlbumName, StringComparison.InvariantCultureIgnoreCase);
                    if (cd)
                    {
                        if (ct) return item.LocatedPicture;
                    }
                }
            }
            // Empty when nothing matches; the caller then stores the empty string and leaves
            // PictureFromTags untouched.
            return string.Empty;
        }

        /// <summary>
        /// Associate pictures from embedded tags to albumitems
        /// </summary>
        /// <param name="picturesFromTags"></param>
        /// <param name="albums"></param>
        private void HandlePictureFromTags(List<AddAlbumItem> picturesFromTags, List<AddAlbumItem> albums)
        {
            _log.Debug("HandlePictureFromTags");
            // A null picturesFromTags makes this a no-op. Only New and Trailing albums without a
            // picture are looked up, by NewPath when the merge step set one and otherwise by
            // AlbumPath.
            if (picturesFromTags != null)
            {
                _log.Debug("Pictures found in tags: " + picturesFromTags.Count);
                var newAlbums = albums.Where(a => (a.AlbumState == AlbumState.New && string.IsNullOrEmpty(a.LocatedPicture)));
                foreach (var album in newAlbums.ToList())
                {
                    var path = album.NewPath;
                    if (string.IsNullOrEmpty(path))
                        path = album.AlbumPath;
                    album.LocatedPicture = findPicFileFromListByItem(album.AlbumName, FileSystemHelper.IncludeTrailingBackslash(path), picturesFromTags);
                    if (!string.IsNullOrEmpty(album.LocatedPicture))
                        album.PictureFromTags = true;
                }

                var trailAlbums = albums.Where(a => (a.AlbumState == AlbumState.Trailing && string.IsNullOrEmpty(a.LocatedPicture)));
                foreach (var album in trailAlbums.ToList())
                {
                    var path = album.NewPath;
                    if (string.IsNullOrEmpty(path))
                        path = album.AlbumPath;
                    album.LocatedPicture = findPicFileFromListByItem(album.AlbumName, FileSystemHelper.IncludeTrailingBackslash(path), picturesFromTags);
                    if (!string.IsNullOrEmpty(album.LocatedPicture))
                    {
                        // Trailing albums were already in the list and not New before this run, so
                        // a tag picture found for them is also flagged PictureIsUpdated; New
                        // albums only get PictureFromTags.
                        album.PictureFromTags = true;
                        album.PictureIsUpdated = true;
                    }
                }
            }
        }

        /// <summary>
        /// Associate pictures located on disc (typically found in the starting folder when selecting music for import
        /// </summary>
        /// <param name="picturesOnDisc"></param>
        /// <param name="albums"></param>
        private void HandlePicturesFromDisc(IReadOnlyList<string> picturesOnDisc,List<AddAlbumItem> albums)
        {
            _log.Debug("HandlePicturesFromDisc");
            // A null list makes this a no-op. Only New albums are handled, and one that already
            // has a picture keeps it. When tags ran first, their picture stands. PictureFromTags
            // is reset to false whenever a lookup runs, even if it finds nothing.
            if (picturesOnDisc != null)
            {
                _log.Debug("Pictures found on disk: " + picturesOnDisc.Count);
                var newAlbums = albums.Where(a => (a.AlbumState == AlbumState.New)).ToList();
                foreach (var album in newAlbums)
                {
                    var path = album.NewPath;
                    if (string.IsNullOrEmpty(path)) path = album.AlbumPath;
                    if (string.IsNullOrEmpty(album.LocatedPicture))
                    {
                        album.LocatedPicture = FindPicFileFromListByPath(FileSystemHelper.IncludeTrailingBackslash(path),
                            picturesOnDisc, album);
                        album.PictureFromTags = false;
                    }
                }
            }

        }

        /// <summary>
        /// Handles and tags addAlbumItems based on AddFileItems.
        /// Algorithm:
        /// 1. Iterate this örrays file list, grab path and albumname of iteration item and try to find a corresponding album in the albums list.
        ///    a) if album is not found, create it, mark it as "new" and add it to the list
        ///    b) if album is found, link the file to album, if album is not new, mark it as "trailing" (trailing albums are just updates)
        /// 2. Sort the album list based on the path of the albums
        /// 3. Find previous album item up the list that is not being deleted
        /// 4. if the previous album item has the same path + album name as current iteration item, mark the iteration item as deleted, 
        ///    and change the album links of the file items to match that of previous album item
        /// 5. Finally, remove all addalbumitems marked as deleteitem
        /// 
        /// </summary>
        /// <param name="source">List of AddFileItem items, usually from Scanner process, to be added to database</param>
        /// <param name="albums">List of AddAlbumItems, usually from Scanner process, to be added to database</param>
        /// <param name="picturesOnDisc">List of paths on disc which contain pictures</param>
        /// <param name="picturesFromTags">LIst of AddAlbumItem items which contain picturefilename after scanning embedded pictures in all music files</param>
        /// <param name="prioritizePicturesFromTags">If false, pictures will be set using picturesonDisk then embedded pictures, 
        /// otherwise setting is reverse</param>
        public void ProcessFileList(
            List<AddFileItem> source,
            List<AddAlbumItem> albums,
            IReadOnlyList<string> picturesOnDisc = null,
            List<AddAlbumItem> picturesFromTags = null,
            bool prioritizePicturesFromTags = false)
        {
            // The steps depend on their order. Merging needs the path-sorted album list, the
            // Various Artists check needs the final AlbumGuid links set during merging, and the
            // picture lookup needs the NewPath values that merging writes.
            _log.Debug("AlbumHandling1");

            try
            {
                // Sorting files by directory, case-insensitively, keeps the files of one folder
                // together before they are matched to albums. A file name whose directory cannot
                // be read compares as an empty string. Any failure of the sort itself is swallowed
                // and processing continues with the list as it is.
                source.Sort(
                    (f1, f2) =>
                    {
                        var tempPath = string.Empty;
                        try
                        {
                            tempPath = System.IO.Path.GetDirectoryName(f1.Filename);
                        }
                        catch { }
                        var tempPath2 = string.Empty;
                        try
                        {
                            tempPath2 = System.IO.Path.GetDirectoryName(f2.Filename);
                        }
                        catch { }
                        return String.Compare(tempPath, tempPath2, StringComparison.InvariantCultureIgnoreCase);
                    }
                    );

            }
            catch {}

            _log.Debug("AlbumHandling2");
            foreach (var file in source.ToArray())
            {
                AddAlbumItem tempItem = null;
                try
                {
                    // A lookup exception is logged and treated as no match, so the file then gets
                    // a new album of its own.
                    tempItem = FindAlbumByNameAndPath(file, albums, StringComparison.InvariantCultureIgnoreCase);
                }
                catch (Exception e)
                {
                    _log.Error("ProcessFileList: " + e.Message + @" st: " + e.StackTrace);
                }
                if (tempItem == null)
                {
                    // The new album copies artist, name, path, version, label, year and original
                    // path from the first file that matched no album. Later files with the same
                    // folder and name find it through FindAlbumByNameAndPath, and each file takes
                    // its AlbumGuid as the link used for the rest of this method.
                    var newItem = new AddAlbumItem
                    {
                        AlbumArtist = file.Artist,
                        AlbumName = file.Album,
                        AlbumPath = file.Path,
                        AlbumState = AlbumState.New,
                        AddedDate = DateTime.Now,
                        AlbumVersion = file.AlbumVersion,
                        AlbumLabel = file.AlbumLabel,
                        OriginalPath = file.OriginalPath,
                        AlbumYear = file.AlbumYear
                    };
                    albums.Add(newItem);
                    file.AlbumGuid = newItem.AlbumGuid;
                }
                else
                {
                    // An album in any state other than New becomes Trailing, and the file also
                    // gets its AlbumId. Files of a New album only share its AlbumGuid.
                    if (tempItem.AlbumState != AlbumState.New)
                    {
                        tempItem.AlbumState = AlbumState.Trailing;
                        file.AlbumId = tempItem.AlbumId;
                    }
                    file.AlbumGuid = tempItem.AlbumGuid;
                }
            }
            _log.Debug("AlbumHandling3");

            // Sorting by path places albums from neighbouring folders next to each other, so the
            // merge loop only needs to compare each album with the nearest surviving one before
            // it.
            albums.Sort((a1, a2) => String.Compare(a1.AlbumPath, a2.AlbumPath, StringComparison.InvariantCultureIgnoreCase));

            _log.Debug("AlbumHandling4");

            // Example: after the sort, albums A (path P1, name N) and B (path P2, name N) are
            // adjacent. If IsSameAlbumByPath(P1, P2) holds, A gets NewPath from GetCommonPath(P2),
            // B is flagged for deletion, and every file carrying B's AlbumGuid moves to A's. A
            // third matching album C is then compared with A, because FindPreviousAlbumItem skips
            // B. Index 0 has no predecessor, so the loop starts at 1.
            for (var i = 1; i < albums.ToArray().Length; i++)
            {
                var previousItem = FindPreviousAlbumItem(i - 1, albums);
                var currentItem = albums[i];
                if (
                    FileSystemHelper.IsSameAlbumByPath(previousItem.AlbumPath, currentItem.AlbumPath)
                    &&
                    string.Equals(previousItem.AlbumName, currentItem.AlbumName, StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    previousItem.NewPath = FileSystemHelper.GetCommonPath(currentItem.AlbumPath);
                    currentItem.DeleteItem = true;
                    foreach (var file in source)
                    {
                        if (file.AlbumGuid.Equals(currentItem.AlbumGuid))
                            file.AlbumGuid = previousItem.AlbumGuid;
                    }
                }
            }

            _log.Debug("AlbumHandling5");

            // remove delete items
            albums.RemoveAll(a => a.DeleteItem);

            _log.Debug("AlbumHandling6");

            // For each New album, if its linked files disagree on artist (case-insensitive),
            // AlbumArtist becomes "Various Artists"; otherwise the first file's artist stays.
            // Albums in other states keep their artist, and a New album with no linked file only
            // logs a debug line.
            foreach (var album in albums.ToArray())
            {
                if (album.AlbumState == AlbumState.New)
                {
                    List<AddFileItem> files = new List<AddFileItem>();
                    try
                    {
                        files = source.Where(f => f.AlbumGuid == album.AlbumGuid).ToList();
                    }
                    catch { }
                    if (files.Count > 0)
                    {
                        var firstArtist = files[0].Artist;
                        var allSameArtist = true;
                        for (var i = 1; i < files.Count; i++)
                        {
                            var t = files[i];
                            if (!string.Equals(t.Artist, firstArtist, StringComparison.InvariantCultureIgnoreCase))
                            {
                                allSameArtist = false;
                                break;
                            }
                        }
                        if (!allSameArtist)
                        {
                            album.AlbumArtist = string.Intern("Various Artists");
                        }
                    }
                    else
                    {
                        _log.Debug("File was NULL");
                    }
                }
            }

            // A New album that shares a folder with an Unchanged album, matched on AlbumPath first
            // and then on its OriginalPath and regardless of name, takes over that album's AlbumId
            // and becomes Updated. The Unchanged entry is flagged for removal. Example: an
            // Unchanged album at D:\Rock\X and a New album created at D:\Rock\X from rescanned
            // files end up as one Updated album with the old id.
            var newAlbums =
                albums.Select(x => x).Where(x => (x.AlbumState == AlbumState.New)).ToList();

            if (newAlbums.Any())
            {
                // Only albums in state Unchanged are candidates; Trailing albums, which gained
                // files above, are not.
                var trailAlbums =
                    albums.Select(x => x).Where(x => ((x.AlbumState == AlbumState.Unchanged))).ToList();

                foreach (var album in newAlbums)
                {
                    var tAlbums = (
                        trailAlbums.Select(x => x).Where(x => x.AlbumPath.Equals(album.AlbumPath, StringComparison.InvariantCultureIgnoreCase))).ToList();
                    if (!tAlbums.Any())
                        tAlbums = (
                            trailAlbums.Select(x => x).Where(x => (x.AlbumPath.Equals(album.OriginalPath, StringComparison.InvariantCultureIgnoreCase)))).ToList();
                    if (tAlbums.Any())
                    {
                        var tTemp = tAlbums.FirstOrDefault();
                        if (tTemp != null)
                        {
                            tTemp.DeleteItem = true;
                            album.AlbumState = AlbumState.Updated;
                            album.AlbumId = tTemp.AlbumId;
                        }
                    }
                }
            }

            // Drops the Unchanged albums absorbed above, so the caller's list holds only the
            // surviving albums.
            albums.RemoveAll(x => (x.DeleteItem));

            // Each handler fills only albums whose LocatedPicture is still empty, so for New
            // albums the handler called first wins. Trailing albums are filled only from tags,
            // whichever order is chosen.
            if (prioritizePicturesFromTags)
            {
                HandlePictureFromTags(picturesFromTags, albums);
                HandlePicturesFromDisc(picturesOnDisc, albums);
            }
            else
            {
                HandlePicturesFromDisc(picturesOnDisc, albums);
                HandlePictureFromTags(picturesFromTags, albums);

            }

        }

     

    }

        #endregion
}
