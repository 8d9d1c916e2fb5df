/*
 * Lists what kind of item a favourite update applies to.
 */
namespace Helium.Abstractions.Models.Api.Hub.Commands;

public enum FavouriteItemType {
    Track,
    Artist,
    Album,
}
