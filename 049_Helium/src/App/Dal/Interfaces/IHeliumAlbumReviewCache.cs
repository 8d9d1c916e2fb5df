/*
 * Declares a set of int ids, with Assign supplying the whole set and Exists testing membership.
 */
namespace Helium.App.Dal.Interfaces;

public interface IHeliumAlbumReviewCache
{
    HashSet<int> AlbumReviews { get; }
    void Assign(HashSet<int> reviews);
    bool Exists(int id);
}
