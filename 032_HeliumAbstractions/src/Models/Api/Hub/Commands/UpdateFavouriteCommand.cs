/*
 * Carries an item Id, its FavouriteItemType and the favourite flag to set.
 */
namespace Helium.Abstractions.Models.Api.Hub.Commands
{
    public class UpdateFavouriteCommand
    {
        public int Id { get; set; }

        public bool IsFavourite { get; set; }

        public FavouriteItemType Type { get; set; }
    }
}
