/*
 * Text and reader helpers shared by queries. They pad or cut values to a fixed length, quote or
 * escape arguments (with a flag for LIKE patterns), read typed columns by index and split
 * album-artist strings.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System;
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions.Types;

public interface IDatabaseHelpers
{
    /// <summary>
    /// The object overload takes values that may not be strings.
    /// </summary>
    object FixedString(object data, int length);

    string FixedString(string data, int length);

    string QuotedArg(string s);

    string SecureArg(string s, bool isLikeQuery);

    string QuotedStr(string s);

    int GetDbInt(DbDataReader reader, int index);

    string GetDbString(DbDataReader reader, int index);

    byte GetDbByte(DbDataReader reader, int index);

    string FixBackslashForMySql(string data, bool isLikeQuery = false);

    string FixBackslashForMySqlEx(string data, bool isLikeQuery = false);

    /// <summary>
    /// The result is a HashSet, so an artist named twice comes back once; customFunc does the
    /// splitting.
    /// </summary>
    HashSet<string> SplitAlbumArtist(string data, Func<string, HashSet<string>> customFunc);

    /// <summary>
    /// Two overloads build display text from a plain name set or from holder objects.
    /// </summary>
    string AlbumArtistVisualText(HashSet<string> artists);

    string AlbumArtistVisualText(List<MultipleAlbumArtistHolder> artists);
    int? GetDbNullableInt(DbDataReader reader, int index);

    string LikeCommand { get; }
}
