/*
 * Contract for small value helpers used around database access: fixed-length strings, quoting and
 * escaping arguments, reading ints and strings from a reader by column index, and splitting or
 * rendering album-artist text.
 */
using Helium.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IDatabaseHelpers
    {
        object FixedString(object data, int length);
        string FixedString(string data, int length);
        string QuotedArg(string s);
        string SecureArg(string s, bool isLikeQuery);
        string QuotedStr(string s);
        int GetDbInt(DbDataReader reader, int index);
        string GetDbString(DbDataReader reader, int index);
        string FixBackslashForMySql(string data, bool isLikeQuery = false);
        string FixBackslashForMySqlEx(string data, bool isLikeQuery = false);
        HashSet<string> SplitAlbumArtist(string data, Func<string, HashSet<string>> customFunc);
        string AlbumArtistVisualText(HashSet<string> artists);
        /// <summary>
        /// The two overloads render album artists as text, one from a plain name set and one from
        /// holder objects.
        /// </summary>
        string AlbumArtistVisualText(List<MultipleAlbumArtistHolder> artists);
    }
}
