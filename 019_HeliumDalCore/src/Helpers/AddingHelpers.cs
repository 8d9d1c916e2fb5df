/*
 * Turns tag data read from audio files into database work for adding and updating library entries.
 * It builds named parameter lists for album, detail (track) and subtrack rows, fills them from an
 * audio file or a subtrack, and gathers side data such as comments, lyrics, ratings and pictures
 * into collections the caller supplies. Column size limits live in two static dictionaries that
 * PopulateMetaDataConstraints must fill before any parameter list is built, because each string
 * parameter reads its size once, when the list is created. The builder methods create lists with
 * neutral defaults, and the Fill methods then overwrite them per row by key, except
 * FillAlbumsCrossArtists, which writes by position. AddAlbumsCrossArtists is the only method that
 * opens a connection: it inserts all album-artist links inside one transaction.
 */
using Helium.Core.Utils;
using Helium.Dal.Core.Helpers.Sql;
using ZalreLia.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Models;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.Core.Utils.Extensions;
using Helium.Dal.Core.Repositories.Base;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.Abstractions.Constants;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Dal.Core.Helpers;

/// <summary>
/// Every member is static, so the two constraint dictionaries below are the only state, and they
/// are shared by all callers in the process and replaced as a whole by PopulateMetaDataConstraints.
/// </summary>
public static class AddingHelpers
{
    /// <summary>
    /// Maximum lengths of detail columns, keyed by column name. MaxLengthDetail lowercases its
    /// argument before the lookup, so only lowercase keys can ever match, and a missing key yields
    /// size 0.
    /// </summary>
    private static readonly Dictionary<string, int> _detailConstraints = [];
    /// <summary>
    /// Maximum lengths of album columns, read through MaxLengthAlbum by AddAlbumParameters and
    /// FixedAlbumString; the same lowercase-key rule applies.
    /// </summary>
    private static readonly Dictionary<string, int> _albumConstraints = [];

    /// <summary>
    /// Decides which picture path the album row will store and writes it to album.LocatedPicture. A
    /// non-empty filename means a picture was already located: a picture taken from tags is always
    /// copied into the album folder, while any other picture is copied only when
    /// ForceCopyAlbumPicturesDuringAdd is on and otherwise leaves LocatedPicture unchanged. An
    /// empty filename starts a scan of AlbumImageFolder instead. An album without a name gets an
    /// empty picture path. albumPicPathExists comes from the caller, and the folder's existence is
    /// not checked here.
    /// </summary>
    public static void ProcessAlbumImageFile(string filename, AddAlbumItem album, bool albumPicPathExists, IPictureManager pictureManager, IGeneralSettings generalSettings, IImLog log)
    {
        if (!string.IsNullOrEmpty(album.AlbumName))
        {
            if (!string.IsNullOrEmpty(filename))
            {
                // Only the tag-picture copy passes a HelperAlbum with the album's artist, name,
                // version, label and year; the force-copy call below passes null and different
                // flag values, so the two calls are not interchangeable.
                if (album.PictureFromTags)
                {
                    HelperAlbum helperAlbum = new()
                    {
                        AlbumArtist = album.AlbumArtistText,
                        AlbumName = album.AlbumName,
                        AlbumVersion = album.AlbumVersion,
                        AlbumLabel = album.AlbumLabel,
                        ReleaseYear = album.AlbumYear
                    };
                    // Copy picture from tags to album folder
                    filename = pictureManager.CopyAlbumPicture(album.LocatedPicture, album.AlbumPath, helperAlbum, false, true);
                    // LocatedPicture is overwritten even when the copy returns empty, so a failed
                    // copy leaves the album with no picture instead of the source path, and the
                    // warning is the only trace of it.
                    album.LocatedPicture = filename;
                    if (string.IsNullOrEmpty(filename))
                    {
                        log.Warning($"ProcessAlbumImageFile: CopyAlbumPicture (from tags) returned empty for album '{album.AlbumName}'");
                    }
                }
                else
                {
                    // Pictures found on disk rather than in tags stay where they were found unless
                    // this setting asks for a copy.
                    if (generalSettings.ForceCopyAlbumPicturesDuringAdd)
                    {
                        // Copy picture to album folder
                        filename = pictureManager.CopyAlbumPicture(album.LocatedPicture, album.AlbumPath, null, true, true);
                        album.LocatedPicture = filename;
                        if (string.IsNullOrEmpty(filename))
                        {
                            log.Warning($"ProcessAlbumImageFile: CopyAlbumPicture (force copy) returned empty for album '{album.AlbumName}'");
                        }
                    }
                }
            }
            else
            {
                log.Debug($"ProcessAlbumImageFile: no located picture for album '{album.AlbumName}', falling back to AlbumImageFolder scan");
                // Check if there is a picture we can use
                // search for existing picture
                var fileNameStart = FileSystemHelper.ReplaceIllegalChars(album.AlbumArtistText + " - " + album.AlbumName);
                // Any exception from the directory scan, such as a missing or unreadable folder,
                // is caught and logged together with the folder and the prefix, so adding
                // continues with LocatedPicture unchanged.
                try
                {
                    // The scan needs both the caller's flag and a non-empty AlbumImageFolder;
                    // without either, LocatedPicture keeps its current value.
                    if (albumPicPathExists)
                    {
                        if (!string.IsNullOrEmpty(generalSettings.AlbumImageFolder))
                        {
                            // Find first image starting with fileNameStart*
                            var firstMatch = Directory.GetFiles(generalSettings.AlbumImageFolder, fileNameStart + "*")
                                .FirstOrDefault();

                            if (firstMatch != null)
                            {
                                // Truncate if path is too long
                                if (firstMatch.Length > 255)
                                {
                                    var extension = Path.GetExtension(firstMatch);
                                    var maxPathLength = 255 - extension.Length - generalSettings.AlbumImageFolder.Length;
                                    var truncatedName = firstMatch[..maxPathLength];
                                    firstMatch = Path.Combine(generalSettings.AlbumImageFolder, truncatedName + extension);
                                }

                                album.LocatedPicture = firstMatch;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Log the error for debugging
                    log.Warning($"PerformAlbumHandlingErr: {ex.Message}\n" +
                                     $"{generalSettings.AlbumImageFolder}\n" +
                                     $"{fileNameStart}\n" +
                                     $"{ex.StackTrace}");
                }
            }
        }
        else
        {
            // Do not put a picture
            album.LocatedPicture = string.Empty;
        }
    }

    /// <summary>
    /// Turns every native comment frame of the file into a MultipleCommentHolder tied to addedId,
    /// for the caller to insert later; frames that are not native are skipped. The list is only
    /// appended to, so calling this twice for the same file duplicates the rows.
    /// </summary>
    public static void HandleMultipleComments(int addedId, IIMAudioFile audioFile, List<MultipleCommentHolder> multipleComments)
    {
        foreach (var commFrame in audioFile.CommFrames)
        {
            if (commFrame.IsNative) // Only native comments are shown in Neon. Underlying provider framework supports:
                                    //    comment-chapters, table of content, custom tags, rendering keys, user text comments, links, and internet radio.
            {
                string desc = commFrame.Description;
                // Trim removes NUL and space characters from both ends only, so "\0 Notes \0"
                // becomes "Notes" while inner spaces stay.
                desc = desc.Trim('\0', ' ');
                // Descriptions are limited to 128 characters: a 200-character description keeps
                // its first 128.
                if (desc.Length > 128)
                {
                    desc = desc[..128];
                }
                string cont = commFrame.Content.Trim('\0', ' ');
                // After trimming, a NUL can remain only inside the text, and there it ends the
                // usable content, so "abc\0def" becomes "abc"; content has no length limit here.
                var nullPos = cont.IndexOf('\0');
                if (nullPos > 0)
                {
                    cont = cont[..nullPos];
                }
                multipleComments.Add(new MultipleCommentHolder
                {
                    DetailId = addedId,
                    Desc = desc,
                    Cont = cont
                });
            }
        }
    }

    /// <summary>
    /// Stores the lyrics for one detail id in the caller's container and replaces any earlier entry
    /// for that id. Text longer than 32768 characters keeps only its first 32768. Null lyrics are
    /// stored as null, because the lifted comparison on a null length is false.
    /// </summary>
    public static void AddLyrics(int detailId, string lyrics, Dictionary<int, string> lyricsContainer)
    {
        // Truncate at 32k because just streaming a zipped textfile can increase size to thousands of bytes
        // giving a false representation of the actual physical size of the lyrics.
        lyricsContainer[detailId] = lyrics?.Length > 32768 ? lyrics[..32768] : lyrics;
    }

    /// <summary>
    /// Records pictures embedded in a file's tags, once per album. An album is identified by the
    /// directory of the active file plus the album name, both compared case-insensitively. When an
    /// entry for that pair already exists nothing happens, so the artist picture check below also
    /// runs only while the album has no entry.
    /// </summary>
    public static void HandleAttachedPictures(IIMAudioFile audioFile, List<AddAlbumItem> albumPicturesFoundInTags, Dictionary<string, string> artistPicturesFromTags, IPictureManager pictureManager)
    {
        string albumPath = Path.GetDirectoryName(audioFile.ActiveFileName)!;
        string albumName = audioFile.Album;

        // Only extract pictures if the folder/album dupe is not found
        if (albumPicturesFoundInTags.FirstOrDefault(a => string.Equals(albumPath, a.AlbumPath, StringComparison.InvariantCultureIgnoreCase)
        && string.Equals(albumName, a.AlbumName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
            // Album picture not present in album yet
            string located = audioFile.ExtractOptimalFrontPicture;
            // Only a non-empty front picture creates the album entry, so a file without one leaves
            // no entry and the next file of the same album gets another chance to supply the
            // picture.
            if (!string.IsNullOrEmpty(located))
            {
                AddAlbumItem newAlbumToAdd = new()
                {
                    AlbumPath = albumPath,
                    AlbumName = albumName,
                    LocatedPicture = located
                };
                albumPicturesFoundInTags.Add(newAlbumToAdd);
            }

            // Check if we have an artist picture to populate, but only if not present in the dictionary
            if (!string.IsNullOrEmpty(audioFile.Artist) && !artistPicturesFromTags.ContainsKey(audioFile.Artist))
            {
                located = audioFile.ExtractOptimalArtistPicture;
                if (!string.IsNullOrEmpty(located))
                {
                    located = pictureManager.CopyArtistPicture(located, audioFile.Artist);
                    artistPicturesFromTags[audioFile.Artist] = located;
                }
            }
        }
    }

    /// <summary>
    /// Returns (Parameters, Sql)
    /// </summary>
    public static (List<DatabaseParameter> Parameters, string Sql) AddAlbumsCrossArtistsParameters()
    {
        // These four parameters are positional: FillAlbumsCrossArtists writes them by index 0 to
        // 3, so their order here must not change.
        List<DatabaseParameter> parameters =
        [
            new DatabaseParameter("@artistid", 0),
            new DatabaseParameter("@albumid", 0),
            new DatabaseParameter("@command", string.Empty),
            new DatabaseParameter("@order", 0)
        ];
        // The SQL text comes from HelpersSql, and its placeholders have to use these four
        // parameter names.
        string sql = HelpersSql.AddAlbumCrossArtist();
        return (parameters, sql);
    }

    /// <summary>
    /// Writes one link row's values into the list from AddAlbumsCrossArtistsParameters, by
    /// position: artist id, album id, command and order. The same parameter objects serve every
    /// row, so the list has to be refilled right before each execute.
    /// </summary>
    public static void FillAlbumsCrossArtists(List<DatabaseParameter> parameters, int artistId, int albumId, string command, int orderNumber)
    {
        parameters[0].Value = artistId;
        parameters[1].Value = albumId;
        parameters[2].Value = command;
        parameters[3].Value = orderNumber;
    }

    /// <summary>
    /// Executes the add albumsCrossArtists operation using connection and transaction
    /// </summary>
   public static async Task AddAlbumsCrossArtists(List<AddAlbumItem> newAlbums, Dictionary<string, int> extArt, RepositoryBase repository, Action<int>? postExecAction)
    {
        // Inserts one link row for each album-artist pair whose name resolves in extArt, all
        // inside one transaction that is committed after the last album. The using blocks dispose
        // the transaction and the connection. An exception from any insert leaves the method
        // before Commit is reached.
        var con = repository.GetConnection;
        using (con)
        {
            con.ConnectToDatabase();
            var trans = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            using (trans)
            {
            // The parameter list and the SQL are built once and then refilled for every row.
            var (parameters, sql) = AddAlbumsCrossArtistsParameters();
            foreach (var album in newAlbums)
            {
                // idx counts every artist holder, matched or not, so an order number follows the
                // holder's position in AlbumArtists and can have gaps: holders A (found), B (not
                // in extArt) and C (found) produce orders 0 and 2.
                int idx = 0;
                foreach (MultipleAlbumArtistHolder artistHolder in album.AlbumArtists)
                {
                    // A holder with an empty artist name stands for the album's own artist text.
                    var alName = string.IsNullOrEmpty(artistHolder.Artist) ? album.AlbumArtistText : artistHolder.Artist;
                    // A name missing from extArt is skipped without a row and without the
                    // callback.
                    if (extArt.TryGetValue(alName, out var artistId))
                    {
                        // A null or empty command is stored as string.Empty.
                        FillAlbumsCrossArtists(parameters, artistId, album.AlbumId,
                                                    string.IsNullOrEmpty(artistHolder.Command)
                                                        ? string.Empty
                                                        : artistHolder.Command,
                                                    idx);
                        // The last argument tells the repository whether the connection is SQLite.
                        await repository.ExecuteNonQueryUsingSpecificConAsync(sql, con, parameters, trans, con.DatabaseType == DatabaseTypes.SQLite);
                        // The callback runs once per inserted row with that row's artist id, so an
                        // artist linked to two albums is reported twice.
                        postExecAction?.Invoke(artistId);
                    }
                    idx++;
                }
            }

            // Commit transaction after all inserts
            trans.Commit();
            } // using trans
        } // using con
    }

    /// <summary>
    /// Appends rating items for one detail row, built from the file's rating frames. With no
    /// frames, every user gets rating 0. With applyRatingsToAllUsers, every frame goes to every
    /// user. Otherwise frames are matched to users by name, then by mapped name, and then fall back
    /// to the default user through several rules. When there are several users, each one still
    /// without a rating gets 0.
    /// </summary>
    public static void HandleRatings(List<DetailRatingItem> detailRatingList, int addedId, IIMAudioFile audioFile, IUserManager userManager, IImLog log, IIMTagSettings imTagSettings, bool applyRatingsToAllUsers)
    {
        // ratingAdded below is indexed in parallel with Users, and the default-user fallbacks need
        // a user to exist, so an empty user list is logged and rejected with an ArgumentException.
        if (userManager.Users.Count == 0)
        {
            log.Error("UserManager is empty");
            throw new ArgumentException("UserManager is empty");
        }

        // One flag per user, in the same order as Users; a true flag stops that user from
        // receiving a second rating in a later phase.
        List<bool> ratingAdded = [.. userManager.Users.Select(user => false)];

        var ratings = audioFile.Ratings?.ToList();
        // A null frame list and an empty one are treated alike: each user gets a rating of 0 and
        // the method ends.
        if (ratings == null || ratings.Count == 0)
        {
            foreach (var user in userManager.Users)
            {
                DetailRatingItem detailRating = new()
                {
                    DetailId = addedId,
                    Rating = 0,
                    UserId = user.UserId
                };
                detailRatingList.Add(detailRating);
            }
            return;
        }

        if (applyRatingsToAllUsers)
        {
            // Add all ratings to all users
            AddRatingsToAllUsers(ratings, userManager, detailRatingList, addedId);
        }
        else
        {
            // First phase, try to match user
            bool ratingAddedExists = false;
            // Frames are matched in tag order and the first frame that resolves to a user wins: if
            // two frames both resolve to user index 1, one item is created, with the first frame's
            // rating. An index of -1 means no match.
            foreach (var ratingUserName in ratings)
            {
                int userIndex = userManager.GetUserIndexByUserName(ratingUserName.EMail);
                if (userIndex != -1 && !ratingAdded[userIndex])
                {
                    // Add the rating for this user
                    ratingAdded[userIndex] = true;
                    ratingAddedExists = true;
                    DetailRatingItem detailRating = new()
                    {
                        DetailId = addedId,
                        Rating = (int)ratingUserName.Rating,
                        UserId = userManager.Users[userIndex].UserId
                    };
                    detailRatingList.Add(detailRating);
                }
            }
            // second phase, user name contains mapped user names, try to match user with this
            foreach (var ratingUserName in ratings)
            {
                int userIndex = userManager.GetUserIndexByUserNameMapped(ratingUserName.EMail);
                if (userIndex != -1 && !ratingAdded[userIndex])
                {
                    // Add the rating for this user. Here, 1 rating can be added for multiple users
                    ratingAdded[userIndex] = true;
                    ratingAddedExists = true;
                    DetailRatingItem detailRating = new()
                    {
                        DetailId = addedId,
                        Rating = (int)ratingUserName.Rating,
                        UserId = userManager.Users[userIndex].UserId
                    };
                    detailRatingList.Add(detailRating);
                }
            }
            // When nothing has matched so far, only the first frame is considered from here on. If
            // its EMail equals the fixed player name below, ignoring case, its rating goes to the
            // default user.
            if (ratings.Count != 0 && !ratingAddedExists)
            {
                // Add any random rating to windows media player person
                var ratingUserName = ratings[0];
                if (ratingUserName.EMail.Equals("Windows Media Player 9 Series",
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    ratingAdded[userManager.GetDefaultUserIndex] = true;
                    DetailRatingItem detailRating = new()
                    {
                        DetailId = addedId,
                        Rating = (int)ratingUserName.Rating,
                        UserId = userManager.GetDefaultUser().UserId
                    };
                    detailRatingList.Add(detailRating);
                    ratingAddedExists = true;
                }
            }

            // but first try to add it to the default user anyway
            if (ratings.Count != 0 && !ratingAddedExists && imTagSettings.ApplyUnmatchedRating)
            {
                var ratingUserName = ratings[0];
                ratingAdded[userManager.GetDefaultUserIndex] = true;
                DetailRatingItem detailRating = new()
                {
                    DetailId = addedId,
                    Rating = (int)ratingUserName.Rating,
                    UserId = userManager.GetDefaultUser().UserId
                };
                detailRatingList.Add(detailRating);
                ratingAddedExists = true;
            }

            // Also try 'global' ratings
            if (ratings.Count > 0 && !ratingAddedExists)
            {
                var ratingUserName = ratings[0];
                if (ratingUserName.EMail.StartsWith('='))
                {
                    ratingAdded[userManager.GetDefaultUserIndex] = true;
                    DetailRatingItem detailRating = new()
                    {
                        DetailId = addedId,
                        Rating = (int)ratingUserName.Rating,
                        UserId = userManager.GetDefaultUser().UserId
                    };
                    detailRatingList.Add(detailRating);
                    ratingAddedExists = true;
                }
            }

            // Fallback to default rating
            if (ratings.Count > 0 && !ratingAddedExists)
            {
                var ratingUserName = ratings[0];
                ratingAdded[userManager.GetDefaultUserIndex] = true;
                DetailRatingItem detailRating = new()
                {
                    DetailId = addedId,
                    Rating = (int)ratingUserName.Rating,
                    UserId = userManager.GetDefaultUser().UserId
                };
                detailRatingList.Add(detailRating);
                ratingAddedExists = true;
            }

            // Since ratingAddedExists is always true at this point, zero ratings are filled in
            // only when there is more than one user. With three users and one frame matching user
            // 2, users 1 and 3 each get a rating of 0, while a single user who already has a
            // rating gets nothing more.
            if (userManager.Users.Count > 1 || !ratingAddedExists)
            {
                for (int i = 0; i < userManager.Users.Count; i++)
                {
                    if (!ratingAdded[i])
                    {
                        DetailRatingItem detailRating = new()
                        {
                            DetailId = addedId,
                            Rating = 0,
                            UserId = userManager.Users[i].UserId
                        };
                        detailRatingList.Add(detailRating);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Produces one item per frame per user, so two frames and three users give six items and each
    /// user receives one item per frame for the same detail id.
    /// </summary>
    private static void AddRatingsToAllUsers(List<IId3V2POPMFrame> ratings, IUserManager userManager, List<DetailRatingItem> detailRatingList, int addedId)
    {
        foreach (var rating in ratings)
        {
            foreach (var user in userManager.Users)
            {
                DetailRatingItem detailRating = new()
                {
                    DetailId = addedId,
                    Rating = (int)rating.Rating,
                    UserId = user.UserId
                };
                detailRatingList.Add(detailRating);
            }
        }
    }

    /// <summary>
    /// Builds the album insert parameters. String sizes come from the album constraints as they
    /// stand at this moment, and a column missing there gets size 0. The names are lowercased for
    /// the lookup, so "AlbumName" reads the "albumname" entry.
    /// </summary>
    public static List<DatabaseParameter> AddAlbumParameters()
    {
        return
        [
            new DatabaseParameter("@AlbumName", string.Empty, MaxLengthAlbum("AlbumName")),
            new DatabaseParameter("@AlbumArtist", string.Empty, MaxLengthAlbum("AlbumArtist")),
            new DatabaseParameter("@AlbumPath", string.Empty, MaxLengthAlbum("AlbumPath")),
            new DatabaseParameter("@AlbumPicturePath", string.Empty, MaxLengthAlbum("AlbumPicturePath")),
            new DatabaseParameter("@IsNew", 1)
        ];
    }

    /// <summary>
    /// Replaces both constraint tables with copies of the given dictionaries, so later changes to
    /// the caller's dictionaries do not reach this class. This must run before the parameter
    /// builders and the Fixed string methods, which read the tables. Keys need to be lowercase,
    /// because every lookup lowercases the column name first.
    /// </summary>
    public static void PopulateMetaDataConstraints(Dictionary<string, int> detailConstraints,
        Dictionary<string, int> albumConstraints)
    {
        _detailConstraints.Clear();
        foreach (var key in detailConstraints.Keys)
        {
            _detailConstraints[key] = detailConstraints[key];
        }

        _albumConstraints.Clear();
        foreach (var key in albumConstraints.Keys)
        {
            _albumConstraints[key] = albumConstraints[key];
        }
    }

    /// <summary>
    /// Cuts data to the detail column's known maximum length: with a limit of 5, "abcdefg" becomes
    /// "abcde". "abc", an empty or null string, and any field with no known limit are returned
    /// unchanged.
    /// </summary>
    public static string FixedDetailString(string data, string field)
    {
        var size = MaxLengthDetail(field);
        if (size <= 0 || string.IsNullOrEmpty(data))
        {
            return data;
        }

        if (data.Length <= size)
        {
            return data;
        }

        return data[..size];
    }

    /// <summary>
    /// Values shorter than the limit, or for a field with no known limit, are returned as they are;
    /// anything else is cut to the limit.
    /// </summary>
    public static string FixedAlbumString(string data, string field)
    {
        // Whenever the field has a limit, data.Length is read, so data must not be null. With a
        // limit of 4, "abcdef" becomes "abcd", and "abcd" is sliced to the same four characters.
        var size = MaxLengthAlbum(field);
        if (size <= 0 || data.Length < size)
        {
            return data;
        }

        return data[..size];
    }

    /// <summary>
    /// Returns the configured maximum length of a detail column, or 0 when it is unknown. The name
    /// is lowercased, so "AlbumArtist" and "albumartist" read the same entry.
    /// </summary>
    private static int MaxLengthDetail(string name)
    {
        if (!_detailConstraints.ContainsKey(name.ToLowerInvariant()))
        {
            return 0;
        }

        return _detailConstraints[name.ToLowerInvariant()];
    }

    /// <summary>
    /// Album counterpart of MaxLengthDetail, with the same lowercasing and the same 0 for an
    /// unknown column.
    /// </summary>
    private static int MaxLengthAlbum(string name)
    {
        if (!_albumConstraints.ContainsKey(name.ToLowerInvariant()))
        {
            return 0;
        }

        return _albumConstraints[name.ToLowerInvariant()];
    }

    /// <summary>
    /// Creates the full list of detail insert parameters with neutral defaults. String parameters
    /// take their size from the detail constraints as they stand now, so a list built before
    /// PopulateMetaDataConstraints has size 0 everywhere. The date defaults are the moment of
    /// creation. The fill methods address these parameters by name, so a name added here must match
    /// theirs.
    /// </summary>
    public static List<DatabaseParameter> AllDetailInsertParameters()
    {
        List<DatabaseParameter> parameters =
        [
            new DatabaseParameter("@Album_ID", DBNull.Value),
            new DatabaseParameter("@Parent_Detail_ID", DBNull.Value),
            new DatabaseParameter("@songoffset",    0),
            new DatabaseParameter("@path",          string.Empty, MaxLengthDetail("path")),
            new DatabaseParameter("@filename",      string.Empty, MaxLengthDetail("filename")),
            new DatabaseParameter("@artist",        string.Empty, MaxLengthDetail("artist")),
            new DatabaseParameter("@title",         string.Empty, MaxLengthDetail("title")),
            new DatabaseParameter("@subtitle",      string.Empty, MaxLengthDetail("subtitle")),
            new DatabaseParameter("@album",         string.Empty, MaxLengthDetail("album")),
            new DatabaseParameter("@remix",         string.Empty, MaxLengthDetail("remix")),
            new DatabaseParameter("@recyear",       0),
            new DatabaseParameter("@songlength",    0),
            new DatabaseParameter("@filesize",      0),
            new DatabaseParameter("@bpm",                0f),
            new DatabaseParameter("@genre",         string.Empty, MaxLengthDetail("genre")),
            new DatabaseParameter("@tags",               0),
            new DatabaseParameter("@current_track", 0),
            new DatabaseParameter("@total_tracks",  0),
            new DatabaseParameter("@current_cd",    0),
            new DatabaseParameter("@total_cds",     0),
            new DatabaseParameter("@vbr_cbr",       0),
            new DatabaseParameter("@bitrate",       0),
            new DatabaseParameter("@frequency",     0),
            new DatabaseParameter("@tempo",         string.Empty, MaxLengthDetail("tempo")),
            new DatabaseParameter("@mood",          string.Empty, MaxLengthDetail("mood")),
            new DatabaseParameter("@preference",    string.Empty, MaxLengthDetail("preference")),
            new DatabaseParameter("@situation",     string.Empty, MaxLengthDetail("situation")),
            new DatabaseParameter("@artistsortorder",  string.Empty, MaxLengthDetail("artistsortorder")),
            new DatabaseParameter("@titlesortorder",   string.Empty, MaxLengthDetail("titlesortorder")),
            new DatabaseParameter("@albumsortorder",   string.Empty, MaxLengthDetail("albumsortorder")),
            new DatabaseParameter("@ItemType",     0),
            new DatabaseParameter("@comment",       string.Empty, MaxLengthDetail("comment")),
            new DatabaseParameter("@composer",      string.Empty, MaxLengthDetail("composer")),
            new DatabaseParameter("@copyright",     string.Empty, MaxLengthDetail("copyright")),
            new DatabaseParameter("@encoded_by",    string.Empty, MaxLengthDetail("encoded_by")),
            new DatabaseParameter("@media",         string.Empty, MaxLengthDetail("media")),
            new DatabaseParameter("@produced",      string.Empty, MaxLengthDetail("produced")),
            new DatabaseParameter("@publisher",     string.Empty, MaxLengthDetail("publisher")),
            new DatabaseParameter("@relyear",       0),
            new DatabaseParameter("@software_settings", string.Empty, MaxLengthDetail("software_settings")),
            new DatabaseParameter("@lyricist",      string.Empty, MaxLengthDetail("lyricist")),
            new DatabaseParameter("@AlbumSubtitle", string.Empty, MaxLengthDetail("AlbumSubtitle")),
            new DatabaseParameter("@lang",          string.Empty, MaxLengthDetail("lang")),
            new DatabaseParameter("@org_artist",    string.Empty, MaxLengthDetail("org_artist")),
            new DatabaseParameter("@org_title",     string.Empty, MaxLengthDetail("org_title")),
            new DatabaseParameter("@org_lyricist",  string.Empty, MaxLengthDetail("org_lyricist")),
            new DatabaseParameter("@orgyear",       0),
            new DatabaseParameter("@pics",          0),
            new DatabaseParameter("@band_orch",     string.Empty, MaxLengthDetail("band_orch")),
            new DatabaseParameter("@conductor",     string.Empty,  MaxLengthDetail("conductor")),
            new DatabaseParameter("@mixmaster",      0),
            new DatabaseParameter("@HasMultipleComments", 0),
            new DatabaseParameter("@releasetype", 0),
            new DatabaseParameter("@Quality", 0),
            new DatabaseParameter("@PartOfSeries", string.Empty, MaxLengthDetail("PartOfSeries")),
            new DatabaseParameter("@AlbumArtist", string.Empty, MaxLengthDetail("AlbumArtist")),
            new DatabaseParameter("@grouping", string.Empty, MaxLengthDetail("grouping")),
            new DatabaseParameter("@catalog_id", string.Empty, MaxLengthDetail("catalog_id")),
            new DatabaseParameter("@AddedDate", DateTime.Now),
            new DatabaseParameter("@isrc", string.Empty, MaxLengthDetail("isrc")),
            new DatabaseParameter("@PlayCounter", 0),
            new DatabaseParameter("@LastPlayed", DateTime.Now),
            new DatabaseParameter("@TotalArtists", 0),
            new DatabaseParameter("@FileOwner", string.Empty, MaxLengthDetail("FileOwner")),
            new DatabaseParameter("@Obscure", 0),
            new DatabaseParameter("@AlbumArtistSortOrder", string.Empty, MaxLengthDetail("AlbumArtistSortOrder")),
            new DatabaseParameter("@track_gain", 0f),
            new DatabaseParameter("@album_gain", 0f),
            new DatabaseParameter("@custom1", string.Empty, MaxLengthDetail("custom1")),
            new DatabaseParameter("@custom2", string.Empty, MaxLengthDetail("custom2")),
            new DatabaseParameter("@custom3", string.Empty, MaxLengthDetail("custom3")),
            new DatabaseParameter("@custom4", string.Empty, MaxLengthDetail("custom4")),
            new DatabaseParameter("@custom5", string.Empty, MaxLengthDetail("custom5")),
            new DatabaseParameter("@custom6", string.Empty, MaxLengthDetail("custom6")),
            new DatabaseParameter("@custom7", string.Empty, MaxLengthDetail("custom7")),
            new DatabaseParameter("@custom8", string.Empty, MaxLengthDetail("custom8")),
            new DatabaseParameter("@custom9", string.Empty, MaxLengthDetail("custom9")),
            new DatabaseParameter("@custom10", string.Empty, MaxLengthDetail("custom10")),
            new DatabaseParameter("@haslyrics", 0),
            new DatabaseParameter("@tkey", string.Empty, MaxLengthDetail("tkey")),
            new DatabaseParameter("@isdirty", 0),
            new DatabaseParameter("@ModifiedDate", DateTime.Now),
            new DatabaseParameter("@AlbumVersion", string.Empty),
            new DatabaseParameter("@LastModified", DateTime.Now),
            new DatabaseParameter("@ParentCurrentTrack", 0),
            new DatabaseParameter("@rely_mmdd", string.Empty, MaxLengthDetail("rely_mmdd")),
            new DatabaseParameter("@recy_mmdd", string.Empty, MaxLengthDetail("recy_mmdd")),
            new DatabaseParameter("@orgy_mmdd", string.Empty, MaxLengthDetail("orgy_mmdd")),
            new DatabaseParameter("@bps", 0)
        ];
        // Conditionally add @cdsubtitle parameter
        if (FeatureToggler.IsVersion18())
        {
            // @cdsubtitle exists only when the version toggle is on, and it has a fixed size of
            // 128 instead of a constraint lookup; the fill methods check the same toggle before
            // setting it.
            parameters.Add(new DatabaseParameter("@cdsubtitle", string.Empty, 128));
        }
        // @temperature is added after the optional parameter, so its position in the list depends
        // on the toggle; only access by key does not depend on position.
        parameters.Add(new DatabaseParameter("@temperature", 0f));
        return parameters;
    }

    public static List<DatabaseParameter> AllSubtrackInsertParameters()
    {
        return
        [
            new DatabaseParameter("@current_track",     0),
            new DatabaseParameter("@total_tracks",      0),
            new DatabaseParameter("@artist",            string.Empty, MaxLengthDetail("artist")),
            new DatabaseParameter("@title",             string.Empty, MaxLengthDetail("title")),
            new DatabaseParameter("@remix",             string.Empty, MaxLengthDetail("remix")),
            new DatabaseParameter("@subtitle",          string.Empty, MaxLengthDetail("subtitle")),
            new DatabaseParameter("@relyear",           0),
            new DatabaseParameter("@bpm",               0f),
            new DatabaseParameter("@songlength",        0),
            new DatabaseParameter("@genre",             string.Empty, MaxLengthDetail("genre")),
            new DatabaseParameter("@mood",              string.Empty, MaxLengthDetail("mood")),
            new DatabaseParameter("@preference",        string.Empty, MaxLengthDetail("preference")),
            new DatabaseParameter("@situation",         string.Empty, MaxLengthDetail("situation")),
            new DatabaseParameter("@tempo",             string.Empty, MaxLengthDetail("tempo")),
            new DatabaseParameter("@lyricist",          string.Empty, MaxLengthDetail("path")),
            new DatabaseParameter("@composer",          string.Empty, MaxLengthDetail("composer")),
            new DatabaseParameter("@band_orch",         string.Empty, MaxLengthDetail("band_orch")),
            new DatabaseParameter("@conductor",         string.Empty, MaxLengthDetail("conductor")),
            new DatabaseParameter("@current_cd",        0),
            new DatabaseParameter("@total_cds",         0),
            new DatabaseParameter("@Obscure",           0),
            new DatabaseParameter("@Parent_Detail_ID",  DBNull.Value),
            new DatabaseParameter("@recyear",           0),
            new DatabaseParameter("@TotalArtists",      0),
            new DatabaseParameter("@Album_ID",          DBNull.Value),
            new DatabaseParameter("@album",             string.Empty, MaxLengthDetail("album")),
            new DatabaseParameter("@path",              string.Empty, MaxLengthDetail("path")),
            new DatabaseParameter("@filename",          string.Empty, MaxLengthDetail("filename")),
            new DatabaseParameter("@songoffset",        0),
            new DatabaseParameter("@ParentCurrentTrack",  0),
            new DatabaseParameter("@AlbumArtist",       string.Empty, MaxLengthDetail("AlbumArtist")),
            new DatabaseParameter("@vbr_cbr",           0),
            new DatabaseParameter("@bitrate",           0),
            new DatabaseParameter("@frequency",         0),
            new DatabaseParameter("@PlayCounter",       0),
            new DatabaseParameter("@copyright",         string.Empty, MaxLengthDetail("copyright")),
            new DatabaseParameter("@media",             string.Empty, MaxLengthDetail("media")),
            new DatabaseParameter("@produced",          string.Empty, MaxLengthDetail("produced")),
            new DatabaseParameter("@publisher",         string.Empty, MaxLengthDetail("publisher")),
            new DatabaseParameter("@AlbumSubtitle",     string.Empty, MaxLengthDetail("AlbumSubtitle")),
            new DatabaseParameter("@catalog_id",        string.Empty, MaxLengthDetail("catalog_id")),
            new DatabaseParameter("@AlbumVersion",      string.Empty),
            new DatabaseParameter("@encoded_by",        string.Empty, MaxLengthDetail("encoded_by")),
            new DatabaseParameter("@software_settings", string.Empty, MaxLengthDetail("software_settings")),
            new DatabaseParameter("@AddedDate",         DateTime.Now),
            new DatabaseParameter("@titlesortorder",    string.Empty, MaxLengthDetail("titlesortorder")),
            new DatabaseParameter("@artistsortorder",   string.Empty, MaxLengthDetail("artistsortorder")),
            new DatabaseParameter("@AlbumArtistSortOrder",  string.Empty, MaxLengthDetail("AlbumArtistSortOrder")),
            new DatabaseParameter("@albumsortorder",    string.Empty, MaxLengthDetail("albumsortorder")),
            new DatabaseParameter("@track_gain",        0f),
            new DatabaseParameter("@album_gain",        0f),
            new DatabaseParameter("@lang",              string.Empty, MaxLengthDetail("lang")),
            new DatabaseParameter("@custom1",           string.Empty, MaxLengthDetail("custom1")),
            new DatabaseParameter("@custom2",           string.Empty, MaxLengthDetail("custom2")),
            new DatabaseParameter("@custom3",           string.Empty, MaxLengthDetail("custom3")),
            new DatabaseParameter("@custom4",           string.Empty, MaxLengthDetail("custom4")),
            new DatabaseParameter("@custom5",           string.Empty, MaxLengthDetail("custom5")),
            new DatabaseParameter("@custom6",           string.Empty, MaxLengthDetail("custom6")),
            new DatabaseParameter("@custom7",           string.Empty, MaxLengthDetail("custom7")),
            new DatabaseParameter("@custom8",           string.Empty, MaxLengthDetail("custom8")),
            new DatabaseParameter("@custom9",           string.Empty, MaxLengthDetail("custom9")),
            new DatabaseParameter("@custom10",          string.Empty, MaxLengthDetail("custom10"))
        ];
    }

    /// <summary>
    /// Handles band orchestra and album artist logic based on audio file type and settings.
    /// Returns gotBandInATT and albumartistSortOrder computed values.
    /// </summary>
    private static (string gotBandInATT, string albumartistSortOrder) HandleBandOrchestraAlbumartist(
        List<DatabaseParameter> parameters, IIMAudioFile audioFile, IIMTagSettings tagSettings)
    {
        // Sets @band_orch, @AlbumArtist and @AlbumArtistSortOrder in the list and returns the
        // album artist value the caller reports together with the resolved album artist sort
        // order. The sort order starts as the trimmed AlbumArtistSortOrder tag, or the AlbumArtist
        // tag when that is blank.
        string gotBandInATT;
        string albumartistSortOrder = audioFile.AlbumArtistSortOrder.Trim();
        if (string.IsNullOrEmpty(albumartistSortOrder))
        {
            albumartistSortOrder = audioFile.AlbumArtist;
        }
        // Only M4A files with StoreITunesTags on take the special route; every other file copies
        // band, album artist and sort order straight across.
        if (audioFile.ActiveFileType == AudioFileTypes.M4A && tagSettings.StoreITunesTags)
        {
            // In Apple the band can be in the albumsortorder
            if (string.IsNullOrEmpty(audioFile.BandOrchestra))
            {
                gotBandInATT = audioFile.AlbumArtist;

                /*
                    The old situation of this happening when storing iTune tags was keeping the album_sortorder compliant with Neon
                    So the album_sort_order tag becomes the album_artist_sort_order tag. The album_artist_sort_order tag is discarded.
                    But with above has ALBUMARTIST tag, so the album_artist_sort_order tag should not be overwritten
                    with the album_sort_order tag which also holds the "band" which is not what you want

                    If not album_artist_sort_order is present then use tag 'Sort Name' which is stored in 'tso2' tag
                */
                parameters.SetStringByKey("@band_orch", audioFile.AlbumArtist);
                parameters.SetStringByKey("@AlbumArtist", audioFile.AlbumArtist);

                // This test uses the untrimmed tag, while albumartistSortOrder is the trimmed one.
                // A tag holding only spaces is not empty here, so it takes the else branch and
                // stores AlbumArtist, the fallback from above, rather than ITunesTSO2.
                if (string.IsNullOrEmpty(audioFile.AlbumArtistSortOrder))
                {
                    // Field 'Artist' has no 'SortName'
                    if (string.IsNullOrEmpty(audioFile.ITunesTSO2))
                    {
                        // Here the sort tag is empty, so albumartistSortOrder already holds
                        // AlbumArtist, and that is what gets stored.
                        parameters.SetStringByKey("@AlbumArtistSortOrder", albumartistSortOrder, true);
                    }
                    else
                    {
                        parameters.SetStringByKey("@AlbumArtistSortOrder", audioFile.ITunesTSO2, true);
                    }
                }
                else
                {
                    parameters.SetStringByKey("@AlbumArtistSortOrder", albumartistSortOrder, true);
                }
            }
            else
            {
                // When a band is present it is used both as band and as album artist sort order.
                // @AlbumArtist is not written in this branch, so it keeps the value the list
                // already held.
                gotBandInATT = audioFile.BandOrchestra;
                parameters.SetStringByKey("@band_orch", audioFile.BandOrchestra, true);
                parameters.SetStringByKey("@AlbumArtistSortOrder", audioFile.BandOrchestra, true);
            }
        }
        else
        {
            // On this route the band is written even when it is empty, and the returned album
            // artist is always the AlbumArtist tag.
            gotBandInATT = audioFile.AlbumArtist;
            parameters.SetStringByKey("@band_orch", audioFile.BandOrchestra, true);
            parameters.SetStringByKey("@AlbumArtist", audioFile.AlbumArtist, true);
            parameters.SetStringByKey("@AlbumArtistSortOrder", albumartistSortOrder, true);
        }

        return (gotBandInATT, albumartistSortOrder);
    }

    /// <summary>
    /// Limits a quality value to the range min to max, but a value above max falls back to min
    /// rather than to max: with 0 to 5, -2 gives 0, 3 stays 3 and 7 gives 0.
    /// </summary>
    private static int ClampQuality(int value, int min, int max)
    {
        if (value < min)
        {
            value = min;
        }
        if (value > max)
        {
            value = min;
        }
        return value;
    }

    /// <summary>
    /// Ordinary clamp: with 0 to 255, -1 gives 0, 300 gives 255 and 42 stays 42.
    /// </summary>
    private static int Clamp(int value, int min, int max)
    {
        if (value < min)
        {
            value = min;
        }
        if (value > max)
        {
            value = max;
        }
        return value;
    }

    /// <summary>
    /// Fills album parameters with album information.
    /// </summary>
   public static void FillAlbumParameters(List<DatabaseParameter> parameters, AddAlbumItem album)
    {
        // Fills the album insert parameters from an AddAlbumItem. An album without a name is
        // stored under the text "Unknown album", and @IsNew is always 1.
        var albumName = album.AlbumName;
        if (string.IsNullOrEmpty(albumName))
        {
            albumName = "Unknown album";
        }
        parameters.SetStringByKey("@AlbumName", albumName, true);
        parameters.SetStringByKey("@AlbumArtist", album.AlbumArtistText);
        // NewPath, when set, takes precedence over AlbumPath.
        var albumPath = !string.IsNullOrEmpty(album.NewPath)
            ? album.NewPath
            : album.AlbumPath;
        parameters.SetStringByKey("@AlbumPath", albumPath);
        // The picture path is LocatedPicture as ProcessAlbumImageFile left it, with null or empty
        // stored as an empty string.
        albumPath = !string.IsNullOrEmpty(album.LocatedPicture)
            ? album.LocatedPicture
            : string.Empty;
        parameters.SetStringByKey("@AlbumPicturePath", albumPath);
        parameters.SetIntByKey("@IsNew", 1);
    }

    public static DetailReturnValueHolder FillDetailParametersFromAudioFile(List<DatabaseParameter> parameters, MultipleArtists multipleArtists, IIMAudioFile audioFile, IIMTagSettings tagSettings, IDatabaseHelpers databaseHelpers, SubtrackManager subtrackManager)
    {
        // Fills the detail insert parameters for one audio file and returns the values the caller
        // needs for related rows. The artist is trimmed before it is stored, while title and album
        // are used as read. The SubtrackManager keeps the parsed subtracks and multipleArtists is
        // repopulated, so both reflect this file after the call.
        string artist = audioFile.Artist.Trim();
        string title = audioFile.Title;
        string album = audioFile.Album;
        // Populate has to run before @TotalArtists is set from multipleArtists.Count further down.
        multipleArtists.Populate(artist, audioFile.ArtistSortOrder, audioFile.MultipleArtists);

        // To make sure things are unique, put Album_ID and Parent_Detail_ID to empty
        parameters.ByKey("@Album_ID").Value = DBNull.Value;
        parameters.ByKey("@Parent_Detail_ID").Value = DBNull.Value;
        parameters.ByKey("@songoffset").Value = 0;

        // Handle path and filenames
        var path = Path.GetDirectoryName(audioFile.ActiveFileName)!;
        parameters.SetStringByKey("@path", path);
        parameters.SetStringByKey("@filename", Path.GetFileName(audioFile.ActiveFileName));

        parameters.SetStringByKey("@artist", artist);
        parameters.SetStringByKey("@title", title);
        parameters.SetStringByKey("@subtitle", audioFile.Subtitle);
        parameters.SetStringByKey("@album", album);
        parameters.SetStringByKey("@remix", audioFile.Remix);

        // Get the Duration
        parameters.SetIntByKey("@recyear", audioFile.RecordingDate.Year);
        parameters.SetIntByKey("@songlength", (int)audioFile.GetAudioProperties.Duration);

        int size;
        // @filesize is a 32-bit int, so files larger than int.MaxValue are stored as int.MaxValue:
        // a 3,000,000,000-byte file records 2147483647.
        if (audioFile.GetAudioProperties.FileSize > int.MaxValue)
        {
            size = int.MaxValue;
        }
        else
        {
            size = (int)audioFile.GetAudioProperties.FileSize;
        }
        parameters.SetIntByKey("@filesize", size);

        // Bpm
        parameters.SetFloatByKey("@bpm", audioFile.Bpm.ParseFloat());

        // Genre entries between 40 and 60 characters are not stored
        // To fix this sou issue, the maximum length of the genre column needs to be changed
        // but when the genre column is too long for the given field the system needs to 
        // report that it has too many characters for the database
        var addedGenre = databaseHelpers.FixedString(audioFile.Genre, parameters.ByKey("@genre").Size);
        parameters.SetStringByKey("@genre", addedGenre);

        // File information
        // The tag types present in the file
        parameters.SetIntByKey("@tags", audioFile.PresentTagsAsByte);
        parameters.SetIntByKey("@current_track", audioFile.CurrentTrack);
        parameters.SetIntByKey("@total_tracks", audioFile.TotalTracks);
        parameters.SetIntByKey("@current_cd", audioFile.CurrentCd);
        parameters.SetIntByKey("@total_cds", audioFile.TotalCds);
        parameters.SetIntByKey("@vbr_cbr", audioFile.GetAudioProperties.IsVbr ? 1 : 0);
        var bitrate = audioFile.GetAudioProperties.Bitrate;
        // 32-1024 for mp3, fit it in a signed shortint
        if (bitrate > 32767)
        {
            bitrate = 0;
        }
        if (bitrate < -32768)
        {
            bitrate = 0;
        }
        parameters.SetIntByKey("@bitrate", bitrate);
        parameters.SetIntByKey("@frequency", audioFile.GetAudioProperties.SampleRate);

        parameters.SetStringByKey("@tempo", audioFile.Tempo);
        parameters.SetStringByKey("@mood", audioFile.Mood);
        parameters.SetStringByKey("@preference", audioFile.Preference);
        parameters.SetStringByKey("@situation", audioFile.Situation);

        // An empty artist sort order tag ends up as the trimmed artist.
        var artistSortOrder = audioFile.ArtistSortOrder;
        if (string.IsNullOrEmpty(artistSortOrder))
        {
            // Apply artist sort order rule here, because when blank in tag,
            // it could be that the sort order differs per artist.
            // Use the artist object to do that
            if (multipleArtists.HasMultipleArtists && !string.IsNullOrEmpty(artistSortOrder))
            {
                artistSortOrder = multipleArtists.GetSortOrderString(artistSortOrder);
            }
            if (string.IsNullOrEmpty(artistSortOrder))
            {
                artistSortOrder = artist;
            }
        }
        parameters.SetStringByKey("@artistsortorder", artistSortOrder);

        var titleSortOrder = audioFile.TitleSortOrder;
        // Title and album sort orders fall back to the title and the album in the same way.
        if (string.IsNullOrEmpty(titleSortOrder))
        {
            titleSortOrder = title;
        }
        parameters.SetStringByKey("@titlesortorder", titleSortOrder);

        var albumSortOrder = audioFile.AlbumSortOrder;
        if (string.IsNullOrEmpty(albumSortOrder))
        {
            albumSortOrder = album;
        }
        parameters.SetStringByKey("@albumsortorder", albumSortOrder);

        // The type of file
        parameters.SetIntByKey("@ItemType", (byte)audioFile.ActiveFileType);

        parameters.SetStringByKey("@comment", audioFile.Comment);
        parameters.SetStringByKey("@composer", audioFile.Composer);
        parameters.SetStringByKey("@copyright", audioFile.Copyright);
        parameters.SetStringByKey("@encoded_by", audioFile.EncodedBy); // WAV conversion does not copy this tag
        parameters.SetStringByKey("@media", audioFile.Media);
        parameters.SetStringByKey("@produced", audioFile.ProducedNotice);
        // The publisher goes through the same size fitting as the genre and is returned as
        // AddedLabel.
        var addedLabel = databaseHelpers.FixedString(audioFile.Publisher, parameters.ByKey("@publisher").Size);
        parameters.SetStringByKey("@publisher", addedLabel);
        parameters.SetIntByKey("@relyear", audioFile.ReleaseDate.Year);
        parameters.SetStringByKey("@software_settings", audioFile.SoftwareSettings);
        parameters.SetStringByKey("@lyricist", audioFile.Lyricist);
        parameters.SetStringByKey("@AlbumSubtitle", audioFile.AlbumSubtitle);
        parameters.SetStringByKey("@lang", audioFile.Language);
        parameters.SetStringByKey("@org_artist", audioFile.OriginalArtist);
        parameters.SetStringByKey("@org_title", audioFile.OriginalTitle);
        parameters.SetStringByKey("@org_lyricist", audioFile.OriginalLyricist);
        parameters.SetIntByKey("@orgyear", audioFile.OriginalRecordingDate.Year);
        // @pics is capped at 255: a file with 300 embedded pictures records 255.
        parameters.SetIntByKey("@pics", audioFile.Pictures.Count > 255 ? 255 : audioFile.Pictures.Count);
        // Writes @band_orch, @AlbumArtist and @AlbumArtistSortOrder; the sort order it resolves is
        // returned to the caller in the holder.
        var (gotBandInATT, albumartistSortOrder) = HandleBandOrchestraAlbumartist(parameters, audioFile, tagSettings);

        parameters.SetStringByKey("@conductor", audioFile.Conductor);

        // A file counts as having subtracks only when its Subtracks text parses into at least one
        // subtrack and SubtracksHaveLength holds; otherwise it is stored as a plain track.
        bool hasSubtracks = !string.IsNullOrEmpty(audioFile.Subtracks);
        if (hasSubtracks)
        {
            subtrackManager.ParseXml(audioFile.Subtracks);
            hasSubtracks = (subtrackManager.Subtracks.Count > 0) && subtrackManager.SubtracksHaveLength;
        }
        if (hasSubtracks)
        {
            parameters.SetIntByKey("@mixmaster", 1);
        }
        else
        {
            parameters.SetIntByKey("@mixmaster", 0);
            // @ParentCurrentTrack is set only for plain tracks. For a file with subtracks it keeps
            // whatever the list held before, which is 0 in a fresh list.
            parameters.SetIntByKey("@ParentCurrentTrack", audioFile.CurrentTrack);
        }

        parameters.SetIntByKey("@HasMultipleComments", audioFile.HasMultipleComments ? 1 : 0);

        // releasetype
        parameters.SetIntByKey("@releasetype", Clamp((int)audioFile.ReleaseType, 0, 255));
        // Quality goes through ClampQuality, so a value above 5 is stored as 0, while the release
        // type is clamped normally to 0 to 255.
        parameters.SetIntByKey("@Quality", ClampQuality((int)audioFile.Quality, 0, 5));
        parameters.SetStringByKey("@PartOfSeries", audioFile.PartOfSeries);
        parameters.SetStringByKey("@grouping", audioFile.ContentGroupDescription);
        parameters.SetStringByKey("@catalog_id", audioFile.CatalogNumber);
        parameters.SetDateByKey("@AddedDate", DateTime.Now);
        parameters.SetStringByKey("@isrc", audioFile.ISRC);
        parameters.SetIntByKey("@PlayCounter", audioFile.PlayCounter);
        // New rows store NULL for @LastPlayed and, below, for @isdirty, replacing the DateTime and
        // 0 defaults in the list.
        parameters.ByKey("@LastPlayed").Value = DBNull.Value;
        parameters.SetIntByKey("@TotalArtists", multipleArtists.Count);
        parameters.SetStringByKey("@FileOwner", audioFile.Owner);
        parameters.SetIntByKey("@Obscure", audioFile.Obscure);
        parameters.SetFloatByKey("@track_gain", (float)audioFile.TrackGain);
        parameters.SetFloatByKey("@album_gain", (float)audioFile.AlbumGain);

        parameters.SetStringByKey("@custom1", audioFile.CustomTagField1);
        parameters.SetStringByKey("@custom2", audioFile.CustomTagField2);
        parameters.SetStringByKey("@custom3", audioFile.CustomTagField3);
        parameters.SetStringByKey("@custom4", audioFile.CustomTagField4);
        parameters.SetStringByKey("@custom5", audioFile.CustomTagField5);
        parameters.SetStringByKey("@custom6", audioFile.CustomTagField6);
        parameters.SetStringByKey("@custom7", audioFile.CustomTagField7);
        parameters.SetStringByKey("@custom8", audioFile.CustomTagField8);
        parameters.SetStringByKey("@custom9", audioFile.CustomTagField9);
        parameters.SetStringByKey("@custom10", audioFile.CustomTagField10);
        parameters.SetIntByKey("@haslyrics", !string.IsNullOrEmpty(audioFile.Lyrics) ? 1 : 0);
        parameters.SetStringByKey("@tkey", audioFile.InitialKey);
        // Set dirty flag to null
        parameters.ByKey("@isdirty").Value = DBNull.Value;
        parameters.SetDateByKey("@ModifiedDate", DateTime.Now);
        parameters.SetStringByKey("@AlbumVersion", audioFile.Albumversion);
        // The last write time is read from the file on disk at the active file name.
        FileInfo fi = new(audioFile.ActiveFileName);
        parameters.SetDateByKey("@LastModified", fi.LastWriteTime);

        parameters.SetStringByKey("@rely_mmdd", audioFile.ReleaseDate.MonthDayPart());
        parameters.SetStringByKey("@recy_mmdd", audioFile.RecordingDate.MonthDayPart());
        parameters.SetStringByKey("@orgy_mmdd", audioFile.OriginalRecordingDate.MonthDayPart());

        // Bits per sample becomes 0 when GetAudioProperties is null.
        parameters.SetIntByKey("@bps", audioFile.GetAudioProperties?.BitsPerSample ?? 0);

        // Conditionally set @cdsubtitle parameter
        if (FeatureToggler.IsVersion18())
        {
            parameters.SetStringByKey("@cdsubtitle", audioFile.CdSubtitle);
        }

        parameters.SetFloatByKey("@temperature", audioFile.Temperature);

        // In the holder, Artist, AlbumArtist and Album are the tag values as read, without
        // trimming, and Year is the release year.
        return new DetailReturnValueHolder
        {
            AddedGenre = addedGenre,
            AddedLabel = addedLabel,
            HasSubtracks = hasSubtracks,
            Artist = audioFile.Artist,
            AlbumArtist = audioFile.AlbumArtist,
            AlbumArtistSortOrder = albumartistSortOrder,
            AlbumSubtitle = audioFile.AlbumSubtitle,
            ArtistSortOrder = artistSortOrder,
            Album = album,
            AlbumVersion = audioFile.Albumversion,
            Year = audioFile.ReleaseDate.Year
        };
    }

    /// <summary>
    /// Fills the subtrack parameters for entry iterator of a parent detail row. Per-track values
    /// come from track, and file-level values come from parentFile when it is given, otherwise from
    /// audioFile. Years, BPM and band fall back from the track to that source file when the track
    /// has none. The list is not reset between calls, so any parameter not written here keeps its
    /// previous value.
    /// </summary>
    public static void FillDetailParametersFromAudioFileForSubtrack(List<DatabaseParameter> parameters,
                                                                    IIMAudioFile? audioFile,
                                                                     IIMAudioFile? parentFile,
                                                                    ISubtrack track,
                                                                    int iterator,
                                                                    int totalTracks,
                                                                    int detailId,
                                                                    int totalArtists,
                                                                    int albumId,
                                                                    string album,
                                                                    int offset,
                                                                    string originalFilename)
    {
        // Fallback to audiofile if trackdata is not available
        IIMAudioFile realSourceFile = audioFile; // can still be true source if parentFile is null
        if (parentFile != null)
        {
            realSourceFile = parentFile;
        }

        // iterator is zero-based: the third subtrack (iterator 2) is stored as track 3.
        parameters.SetIntByKey("@current_track", iterator + 1);
        parameters.SetIntByKey("@total_tracks", totalTracks);
        parameters.SetStringByKey("@artist", track.Artist);
        parameters.SetStringByKey("@title", track.Title);
        parameters.SetStringByKey("@remix", track.Remix);
        parameters.SetStringByKey("@subtitle", track.Subtitle);
        // A track year of 0 or less counts as unknown, and the source file's release year is used
        // instead; the recording year below follows the same rule.
        parameters.SetIntByKey("@relyear", track.ReleaseYear > 0 ? track.ReleaseYear : realSourceFile.ReleaseDate.Year);
        var bpm = track.Bpm.ParseFloat();
        // A track BPM that parses to 0 or less takes the source file's BPM.
        if (bpm <= 0f)
        {
            bpm = realSourceFile.Bpm.ParseFloat();
        }
        parameters.SetFloatByKey("@bpm", bpm);
        parameters.SetIntByKey("@songlength", track.SongLength);
        parameters.SetStringByKey("@genre", track.Genre);
        parameters.SetStringByKey("@mood", track.Mood);
        parameters.SetStringByKey("@preference", track.Preference);
        parameters.SetStringByKey("@situation", track.Situation);
        parameters.SetStringByKey("@tempo", track.Tempo);
        parameters.SetStringByKey("@lyricist", track.Lyricist);
        parameters.SetStringByKey("@composer", track.Composer);
        var bandOrchestra = track.BandOrchestra;
        if (string.IsNullOrEmpty(bandOrchestra))
        {
            bandOrchestra = realSourceFile.BandOrchestra;
        }
        parameters.SetStringByKey("@band_orch", bandOrchestra);
        parameters.SetStringByKey("@conductor", track.Conductor);
        parameters.SetIntByKey("@current_cd", realSourceFile.CurrentCd);
        parameters.SetIntByKey("@total_cds", realSourceFile.TotalCds);
        parameters.SetIntByKey("@Obscure", HeliumHelpers.UpsizeObscure(track.Obscure));
        // Links the subtrack to its parent detail row by id.
        parameters.SetIntByKey("@Parent_Detail_ID", detailId);
        parameters.SetIntByKey("@recyear", track.RecordingYear > 0 ? track.RecordingYear : realSourceFile.RecordingDate.Year);
        parameters.SetIntByKey("@TotalArtists", totalArtists);
        // An albumId of -1 means no album and is stored as NULL.
        if (albumId != -1)
        {
            parameters.SetIntByKey("@Album_ID", albumId);
        }
        else
        {
            parameters.ByKey("@Album_ID").Value = DBNull.Value;
        }
        parameters.SetStringByKey("@album", album);
        // Path and file name come from originalFilename, not from the active file name.
        parameters.SetStringByKey("@path", Path.GetDirectoryName(originalFilename)!);
        parameters.SetStringByKey("@filename", Path.GetFileName(originalFilename));
        parameters.SetIntByKey("@songoffset", offset);
        // ParentCurrentTrack reads audioFile, not realSourceFile, so audioFile must be non-null
        // here even when parentFile is given.
        parameters.SetIntByKey("@ParentCurrentTrack", audioFile.CurrentTrack);
        parameters.SetStringByKey("@AlbumArtist", realSourceFile.AlbumArtist);
        // For WavePack sources the three audio property parameters are not written, so they keep
        // whatever the list held, such as the previous subtrack's values when the list is reused.
        if (realSourceFile.ActiveFileType != AudioFileTypes.WavePack)
        {
            parameters.SetIntByKey("@vbr_cbr", realSourceFile.GetAudioProperties.IsVbr ? 1 : 0);
            parameters.SetIntByKey("@bitrate", realSourceFile.GetAudioProperties.Bitrate);
            parameters.SetIntByKey("@frequency", realSourceFile.GetAudioProperties.SampleRate);
        }
        // Subtracks start with a play counter of 0 and with no track or album gain.
        parameters.SetIntByKey("@PlayCounter", 0);
        parameters.SetStringByKey("@copyright", realSourceFile.Copyright);
        parameters.SetStringByKey("@media", realSourceFile.Media);
        parameters.SetStringByKey("@produced", realSourceFile.ProducedNotice);
        parameters.SetStringByKey("@publisher", realSourceFile.Publisher);
        parameters.SetStringByKey("@AlbumSubtitle", realSourceFile.AlbumSubtitle);
        parameters.SetStringByKey("@catalog_id", realSourceFile.CatalogNumber);
        parameters.SetStringByKey("@AlbumVersion", realSourceFile.Albumversion);
        parameters.SetStringByKey("@encoded_by", realSourceFile.EncodedBy);
        parameters.SetStringByKey("@software_settings", realSourceFile.SoftwareSettings);
        parameters.SetDateByKey("@AddedDate", DateTime.Now);
        // Sort orders come from the source file, so all subtracks of one file share them.
        parameters.SetStringByKey("@titlesortorder", realSourceFile.TitleSortOrder);
        parameters.SetStringByKey("@artistsortorder", realSourceFile.ArtistSortOrder);
        parameters.SetStringByKey("@AlbumArtistSortOrder", realSourceFile.AlbumArtistSortOrder);
        parameters.SetStringByKey("@albumsortorder", realSourceFile.AlbumSortOrder);
        parameters.SetFloatByKey("@track_gain", 0);
        parameters.SetFloatByKey("@album_gain", 0);
        parameters.SetStringByKey("@lang", track.Language);

        parameters.SetStringByKey("@custom1", track.Custom1);
        parameters.SetStringByKey("@custom2", track.Custom2);
        parameters.SetStringByKey("@custom3", track.Custom3);
        parameters.SetStringByKey("@custom4", track.Custom4);
        parameters.SetStringByKey("@custom5", track.Custom5);
        parameters.SetStringByKey("@custom6", track.Custom6);
        parameters.SetStringByKey("@custom7", track.Custom7);
        parameters.SetStringByKey("@custom8", track.Custom8);
        parameters.SetStringByKey("@custom9", track.Custom9);
        parameters.SetStringByKey("@custom10", track.Custom10);
    }

    /// <summary>
    /// Builds a new detail parameter list for updating an existing row from an audio file and
    /// returns it with the holder values. Unlike the insert path, genre and publisher are stored as
    /// read without FixedString, and the holder's AlbumArtist is the value
    /// HandleBandOrchestraAlbumartist resolves. multipleArtists may be null, in which case artist
    /// counting is skipped.
    /// </summary>
    public static (List<DatabaseParameter> Parameters, DetailReturnValueHolder ReturnValueHolder) FillDetailFieldsForUpdate(IIMAudioFile af, MultipleArtists? multipleArtists, int bitsPerSample, IIMTagSettings tagSettings, string? originalFile, SubtrackManager subtrackManager)
    {
        DetailReturnValueHolder returnValueHolder = new();

        // A null artist becomes an empty string before trimming.
        string artist = af.Artist != null ? af.Artist.Trim() : string.Empty;
        string title = af.Title;
        if (multipleArtists != null)
        {
            multipleArtists.Populate(artist, af.ArtistSortOrder, af.MultipleArtists);
        }

        // A new list is made for each call, so nothing carries over between updates, and its
        // string sizes depend on the constraints being populated already.
        var parameters = AddingHelpers.AllDetailInsertParameters();

        // WV files and ID3v2 caches (tags only) skip the audio values, so file size, bitrate, gain
        // and write date keep their stored values; only bits per sample is taken from the argument
        // when it is positive.
        if (af.ActiveFileType != AudioFileTypes.WavePack && af.ActiveFileType != AudioFileTypes.Id3v2Cache)
        {
            parameters.SetIntByKey("@tags", af.PresentTagsAsByte, true);
            parameters.SetIntByKey("@filesize", (int)af.GetAudioProperties.FileSize, true);
            parameters.SetIntByKey("@vbr_cbr", af.GetAudioProperties.IsVbr ? 1 : 0, true);
            parameters.SetIntByKey("@bitrate", af.GetAudioProperties.Bitrate, true);
            parameters.SetIntByKey("@frequency", af.GetAudioProperties.SampleRate, true);
            parameters.SetIntByKey("@songlength", (int)af.GetAudioProperties.Duration, true);
            parameters.SetDoubleByKey("@track_gain", af.TrackGain, true);
            parameters.SetDoubleByKey("@album_gain", af.AlbumGain, true);
            // Add the last write date when it was changed from another application
            parameters.SetDateByKey("@LastModified", File.GetLastWriteTime(af.ActiveFileName), true);
            parameters.SetIntByKey("@bps", af.GetAudioProperties.BitsPerSample, true);
        }
        else
        {
            // No magic for WV files, only update these field since they are not available in WV
            if (bitsPerSample > 0)
            {
                parameters.SetIntByKey("@bps", bitsPerSample, true);
            }
        }

        // Add the last modified date
        parameters.SetDateByKey("@ModifiedDate", DateTime.Now, true);
        parameters.SetIntByKey("@pics", af.Pictures.Count, true);
        parameters.SetStringByKey("@artist", artist, true);
        parameters.SetStringByKey("@title", title, true);
        parameters.SetStringByKey("@subtitle", af.Subtitle, true);
        parameters.SetStringByKey("@album", af.Album, true);
        parameters.SetStringByKey("@remix", af.Remix, true);
        parameters.SetIntByKey("@recyear", af.RecordingDate.Year, true);
        parameters.SetStringByKey("@recy_mmdd", af.RecordingDate.MonthDayPart(), true);
        parameters.SetFloatByKey("@bpm", af.Bpm.ParseFloat(), true);
        parameters.SetStringByKey("@genre", af.Genre, true);
        parameters.SetIntByKey("@current_track", af.CurrentTrack, true);
        parameters.SetIntByKey("@total_tracks", af.TotalTracks, true);
        parameters.SetIntByKey("@current_cd", af.CurrentCd, true);
        parameters.SetIntByKey("@total_cds", af.TotalCds, true);
        parameters.SetStringByKey("@tempo", af.Tempo, true);
        parameters.SetStringByKey("@mood", af.Mood, true);
        parameters.SetStringByKey("@preference", af.Preference, true);
        parameters.SetStringByKey("@situation", af.Situation, true);
        // Same rule as the insert path: an empty sort order tag becomes the trimmed artist, which
        // is empty when the artist was null.
        var artistSortOrder = af.ArtistSortOrder;
        if (string.IsNullOrEmpty(artistSortOrder))
        {
            // Apply artist sort order rule here, because when blank in tag,
            // it could be that the sort order differs per artist.
            // Use the artist object to do that
            if (multipleArtists != null && multipleArtists.HasMultipleArtists && !string.IsNullOrEmpty(artistSortOrder))
            {
                artistSortOrder = multipleArtists.GetSortOrderString(artistSortOrder);
            }
            if (string.IsNullOrEmpty(artistSortOrder))
            {
                artistSortOrder = artist;
            }
        }
        parameters.SetStringByKey("@artistsortorder", artistSortOrder, true);
        var titleSortOrder = af.TitleSortOrder;
        if (string.IsNullOrEmpty(titleSortOrder))
        {
            titleSortOrder = title;
        }
        parameters.SetStringByKey("@titlesortorder", titleSortOrder, true);
        var albumSortOrder = af.AlbumSortOrder;
        if (string.IsNullOrEmpty(albumSortOrder))
        {
            albumSortOrder = af.Album;
        }
        parameters.SetStringByKey("@albumsortorder", albumSortOrder, true);
        parameters.SetStringByKey("@comment", af.Comment, true);
        parameters.SetStringByKey("@composer", af.Composer, true);
        parameters.SetStringByKey("@copyright", af.Copyright, true);
        parameters.SetStringByKey("@encoded_by", af.EncodedBy, true); // WAV conversion does not copy this tag
        parameters.SetStringByKey("@media", af.Media, true);
        parameters.SetStringByKey("@produced", af.ProducedNotice, true);
        var addedLabel = af.Publisher;
        parameters.SetStringByKey("@publisher", addedLabel, true);
        parameters.SetIntByKey("@relyear", af.ReleaseDate.Year, true);
        parameters.SetStringByKey("@rely_mmdd", af.ReleaseDate.MonthDayPart(), true);
        parameters.SetStringByKey("@software_settings", af.SoftwareSettings, true);
        parameters.SetStringByKey("@lyricist", af.Lyricist, true);
        parameters.SetStringByKey("@AlbumSubtitle", af.AlbumSubtitle, true);
        parameters.SetStringByKey("@lang", af.Language, true);
        parameters.SetStringByKey("@org_artist", af.OriginalArtist, true);
        parameters.SetStringByKey("@org_title", af.OriginalTitle, true);
        parameters.SetStringByKey("@org_lyricist", af.OriginalLyricist, true);
        parameters.SetIntByKey("@orgyear", af.OriginalRecordingDate.Year, true);
        parameters.SetStringByKey("@orgy_mmdd", af.OriginalRecordingDate.MonthDayPart(), true);
        var (gotBandInATT, albumartistSortOrder) = HandleBandOrchestraAlbumartist(parameters, af, tagSettings);
        parameters.SetStringByKey("@conductor", af.Conductor, true);

        // releasetype
        parameters.SetIntByKey("@releasetype", Clamp((int)af.ReleaseType, 0, 255), true);
        parameters.SetIntByKey("@Quality", ClampQuality((int)af.Quality, 0, 5), true);
        parameters.SetStringByKey("@PartOfSeries", af.PartOfSeries, true);
        parameters.SetStringByKey("@grouping", af.ContentGroupDescription, true);
        parameters.SetStringByKey("@catalog_id", af.CatalogNumber, true);
        parameters.SetStringByKey("@isrc", af.ISRC, true);
        // The play count is copied only when originalFile has an .mp3 extension, in any case; for
        // other files or a null originalFile, @PlayCounter stays at the builder's 0.
        if (originalFile != null && Path.GetExtension(originalFile).ToLowerInvariant() == ".mp3")
        {
            parameters.SetIntByKey("@PlayCounter", af.PlayCounter, true);
        }
        // Without a MultipleArtists object, @TotalArtists stays at 0.
        if (multipleArtists != null)
        {
            parameters.SetIntByKey("@TotalArtists", multipleArtists.Count, true);
        }
        parameters.SetStringByKey("@FileOwner", af.Owner, true);
        parameters.SetIntByKey("@Obscure", af.Obscure, true);

        parameters.SetStringByKey("@custom1", af.CustomTagField1, true);
        parameters.SetStringByKey("@custom2", af.CustomTagField2, true);
        parameters.SetStringByKey("@custom3", af.CustomTagField3, true);
        parameters.SetStringByKey("@custom4", af.CustomTagField4, true);
        parameters.SetStringByKey("@custom5", af.CustomTagField5, true);
        parameters.SetStringByKey("@custom6", af.CustomTagField6, true);
        parameters.SetStringByKey("@custom7", af.CustomTagField7, true);
        parameters.SetStringByKey("@custom8", af.CustomTagField8, true);
        parameters.SetStringByKey("@custom9", af.CustomTagField9, true);
        parameters.SetStringByKey("@custom10", af.CustomTagField10, true);
        parameters.SetIntByKey("@haslyrics", !string.IsNullOrEmpty(af.Lyrics) ? 1 : 0, true);
        parameters.SetStringByKey("@tkey", af.InitialKey, true);

        parameters.SetStringByKey("@AlbumVersion", af.Albumversion, true);

        returnValueHolder.HasSubtracks = false;
        // Here HasSubtracks follows SubtracksExists alone, without the subtrack-length check the
        // insert path applies.
        if (!string.IsNullOrEmpty(af.Subtracks))
        {
            subtrackManager.ParseXml(af.Subtracks);
            returnValueHolder.HasSubtracks = subtrackManager.SubtracksExists;
        }
        parameters.SetIntByKey("@mixmaster", returnValueHolder.HasSubtracks ? 1 : 0, true);
        parameters.SetIntByKey("@HasMultipleComments", af.HasMultipleComments ? 1 : 0, true);

        // Conditionally set @cdsubtitle parameter
        if (FeatureToggler.IsVersion18())
        {
            parameters.SetStringByKey("@cdsubtitle", af.CdSubtitle, true);
        }

        parameters.SetFloatByKey("@temperature", af.Temperature, true);

        returnValueHolder.Artist = artist;
        // Album, AlbumVersion, AlbumSubtitle, genre and publisher are trimmed for the holder,
        // although the parameters above received them untrimmed.
        returnValueHolder.Album = af.Album.Trim();
        returnValueHolder.AlbumVersion = af.Albumversion.Trim();
        // AlbumArtist is the value from HandleBandOrchestraAlbumartist, which for M4A files stored
        // with StoreITunesTags and a band is the band rather than the AlbumArtist tag.
        returnValueHolder.AlbumArtist = gotBandInATT;
        returnValueHolder.AlbumSubtitle = af.AlbumSubtitle.Trim();
        returnValueHolder.AddedGenre = af.Genre.Trim();
        returnValueHolder.AddedLabel = af.Publisher.Trim();
        returnValueHolder.AlbumArtistSortOrder = albumartistSortOrder;
        returnValueHolder.ArtistSortOrder = artistSortOrder;

        return (parameters, returnValueHolder);
    }
}
