/*
 * Reads and updates artists. It covers listings and id queries by genre, country, letter or
 * relation, per-artist fields such as rating, favourite, biography, country and relations, and
 * lookups by name. Only GetAll, the two id-list loads, GetDetailsAsync and GetArtistRelations are
 * asynchronous.
 */
using Helium.Abstractions.Types;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces.Data;

public interface IArtistDataAccess
{
    Task<IEnumerable<Artist>> GetAll();

	IEnumerable<Artist> GetAlbumArtists();

	Artist Get(string name);

	void SetRating(int rating, int artistId);

	Task<IEnumerable<Artist>> GetByIdList(IEnumerable<int> idList);

	Task<IEnumerable<Artist>> GetSimpleByIdList(IEnumerable<int> idList);

	IEnumerable<int> GetByGenre(int genreId);

	IEnumerable<int> GetByCountry(string country);

	void SetFavourite(int id, bool isFavourite);

	IEnumerable<int> GetRelations(int artistId);

	IEnumerable<int> GetByRelation(int artistId, HeliumRelationTypes relationType);

	IEnumerable<int> GetAllMultipleAlbumArtists();

	IEnumerable<string> GetLetters();

	IEnumerable<int> GetByLetter(string letter);

	Task<ArtistDetails> GetDetailsAsync(int id);

	/// <summary>
	/// Album artists have their own letter list and by-letter id query, separate from GetLetters
	/// and GetByLetter.
	/// </summary>
	IEnumerable<string> GetAlbumArtistLetters();

	IEnumerable<int> GetAlbumArtistsIdListByLetter(string letter);

	IEnumerable<Artist> GetFavouriteArtists();

	string GetBiography(int id);

	/// <summary>
	/// Returns a nullable bool, so callers must handle three states: true, false or null.
	/// </summary>
	bool? GetHasBiography(int id);

	void SetBiography(int id, string biography);

	void SetCountry(int id, string country);

	void SetIsArtist(int id, bool isArtist);

	void UpdateArtistDetails(int id, ArtistUpdateRequest request);

	IEnumerable<string> GetAllCountryNames();

	void UpdateArtistRelations(int id, ArtistRelationsUpdateRequest request);

	/// <summary>
	/// Takes the group members, member-of, aka and similar relations for one artist as four plain
	/// strings.
	/// </summary>
	void AddDiscogsRelations(int artistId, string groupMembers, string memberOf, string aka, string similar);

	Task<IEnumerable<ArtistViewModel>> GetArtistRelations(int artistId);

	/// <summary>
	/// Returns a nullable id, unlike Get, which returns an Artist for a name.
	/// </summary>
	int? GetArtistIdByName(string name);
}
