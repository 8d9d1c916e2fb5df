/*
 * Static helpers that run small database operations through a RepositoryBase: converting scalar
 * results to int, looking up an album's item type, storing lyrics and replacing id rows. Each
 * database method builds its SQL from HelpersSql and a DatabaseParameter list, then hands both to
 * the repository. UpdateLyricsFromMapperAsync calls AddLyricsAsync once per dictionary entry
 * before running its own update, and the lyrics methods log failures through IImLog instead of
 * throwing.
 */
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Helpers.Sql;
using ZalreLia.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Interfaces;

namespace Helium.Dal.Core.Helpers;

public static class GeneralDbHelpers
{
	/// <summary>
	/// Narrows a boxed scalar of the listed numeric types to int, and anything else, including
	/// null, gives -1. A long keeps only its low 32 bits in an unchecked context. A decimal is
	/// truncated toward zero, so 3.9m gives 3, and a decimal beyond the int range throws
	/// OverflowException.
	/// </summary>
	public static int ScalarToInt(this object scalar)
	{
		return scalar switch
		{
			int intValue => intValue,
			long longValue => (int)longValue,
			short shortValue => shortValue,
			byte byteValue => byteValue,
			decimal decimalValue => (int)decimalValue,
			_ => -1
		};
	}

	/// <summary>
	/// Get the Item Type for the indicated Album Id
	/// </summary>
	public static async Task<byte> GetItemTypeForAlbumAsync(int albumId, RepositoryBase repository)
	{
		byte result;
		var sql = HelpersSql.GetAlbumItemType();

		var param = new List<DatabaseParameter>
		{
			new("@albumid", albumId)
		};

		// The second query runs only when the first scalar is exactly 1, and it reuses the same
		// parameter list; any other value yields Unknown.
		if (await repository.ExecuteScalarAsIntAsync(sql, param).ConfigureAwait(false) == 1)
		{
			sql = HelpersSql.GetAlbumItemTypeMax();

			result = (byte)AudioFileTypesExtensions.ToAudioFileType(await repository.ExecuteScalarAsIntAsync(sql, param).ConfigureAwait(false));
		}
		else
		{
			result = (byte)AudioFileTypes.Unknown;
		}

		return result;
	}

	public static List<MultipleAlbumArtistHolder> CreateAlbumArtistHolder(IExtractArtistHelper helper)
	{
		var i = 0;
		var result = new List<MultipleAlbumArtistHolder>();

		// Pairs artists and commands by position, so CommandList needs at least as many entries as
		// ArtistList or the indexer throws.
		foreach (var artist in helper.ArtistList)
		{
			result.Add(new MultipleAlbumArtistHolder
			{
				Artist = artist,
				Command = helper.CommandList[i]
			});

			i++;
		}

		return result;
	}

	public static async Task AddLyricsAsync(int detailId, string lyrics, RepositoryBase repository, IImLog logger)
	{
		var sql = HelpersSql.DeleteLyrics();

		var param = new List<DatabaseParameter>
		{
			new("@detailid", detailId)
		};

		// The delete and the insert run on separate connections and each failure is only logged,
		// so the insert is still tried when the delete fails.
		using (var con = repository.GetConnection)
		{
			try
			{
				await repository.ExecuteNonQueryUsingSpecificConAsync(sql, con, param).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				logger.Warning($"Could remove lyrics for id: {detailId}: {ex.Message}");
			}
		}
		
		sql = HelpersSql.InsertLyrics();

		var paramREN = new List<DatabaseParameter>
		{
			new("@detailid", detailId),
			new("@lyrics", lyrics)
		};

		try
		{
			using var conREN = repository.GetConnection;
			await repository.ExecuteNonQueryUsingSpecificConAsync(sql, conREN, paramREN).ConfigureAwait(false);
		}
		catch (Exception ex)
		{
			logger.Warning($"Could not insert lyrics for id: {detailId}: {ex.Message}");
		}
	}

	public static async Task UpdateLyricsFromMapperAsync(Dictionary<int, string> lyricsMapper, int detailId, RepositoryBase repository, IImLog logger)
	{
		if (lyricsMapper.Count > 0)
		{
			var sql = HelpersSql.UpdateHasLyrics();

			var dbParams = new List<DatabaseParameter>
			{
				new("@detailid", detailId)
			};

			// Holds the key being processed so the warning can name it; a failure in the final
			// update is reported under the last key.
			var activeId = 0;

			try
			{
				foreach (var perhapsId in lyricsMapper.Keys)
				{
					activeId = perhapsId;
					await AddLyricsAsync(perhapsId, lyricsMapper[perhapsId], repository, logger).ConfigureAwait(false);
				}

				// This update takes the method's own detailId, not the dictionary keys, and runs
				// only after every entry has been passed to AddLyricsAsync.
				await repository.ExecNonQueryAsync(sql, dbParams).ConfigureAwait(false);
			}
			catch (Exception)
			{
				logger.Warning($"Could not update lyrics for id: {activeId}");
			}
		}
	}
	
	public static async Task UpdateIdItemAsync(int idType, string id, int referenceId, RepositoryBase repository, bool performDelete = true)
	{
		// A null or empty id returns before the delete, so existing rows stay untouched.
		if (string.IsNullOrEmpty(id))
			return;

		string sql;

		if (performDelete)
		{
			sql = HelpersSql.DropId();

			var param2 = new List<DatabaseParameter>
			{
				new("@idtype", idType),
				new("@referenceid", referenceId)
			};

			await repository.ExecNonQueryAsync(sql, param2).ConfigureAwait(false);
		}

		// Strips NUL characters, so "ab\0" is stored as "ab".
		var idVal = id.Replace("\0", string.Empty);

		sql = HelpersSql.CreateId();

		var param1 = new List<DatabaseParameter>
		{
			new("@idtype", idType),
			new("@id", idVal),
			new("@referenceid", referenceId)
		};

		await repository.ExecNonQueryAsync(sql, param1).ConfigureAwait(false);
	}
}
