/*
 * Filters album view models in memory by building one LINQ expression tree from whichever
 * AlbumFilter fields are set: favourite flag, release type, minimum rating, release year and a
 * free-text match on title or album artist. Each set field adds a criterion joined to the previous
 * ones, and the combined predicate is wrapped in a Queryable.Where call. The returned query is
 * deferred and runs only when enumerated; with no fields set, every album is returned.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.ViewModels;
using System.Linq.Expressions;

namespace Helium.Api.Logic.V4.Filters
{
    public class AlbumFilterMachine
    {
        public IQueryable<AlbumViewModel> Filter(IEnumerable<AlbumViewModel> albumViewModelList, AlbumFilter albumFilter)
        {
            var albums = albumViewModelList.AsQueryable();
            Expression? filter = null;
            // All criteria must reference this one parameter instance; a separately created
            // parameter would make the final lambda fail to compile.
            var parameter = Expression.Parameter(typeof(AlbumViewModel), "album");
            if (albumFilter.IsFavourite.HasValue)
            {
                // Properties are looked up by name at run time, so renaming one on AlbumViewModel
                // passes a null PropertyInfo to Expression.Property and throws.
                var property = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("IsFavourite")!);
                var value = Expression.Constant(albumFilter.IsFavourite);
                filter = Expression.Equal(property, value);
            }
            if (albumFilter.ReleaseType.HasValue)
            {
                var property = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("ReleaseType")!);
                var value = Expression.Constant(albumFilter.ReleaseType);
                var criteria = Expression.Equal(property, value);
                // And joins with Expression.And, which evaluates both operands.
                filter = And(filter, criteria);
            }
            if (albumFilter.MinRating.HasValue)
            {
                var property = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("Rating")!);
                var value = Expression.Constant(albumFilter.MinRating);
                // MinRating is inclusive: a filter of 3 keeps albums rated 3 and above.
                var criteria = Expression.GreaterThanOrEqual(property, value);
                filter = And(filter, criteria);
            }
            if (albumFilter.ReleaseYear.HasValue)
            {
                var property = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("ReleaseYear")!);
                var value = Expression.Constant(albumFilter.ReleaseYear);
                var criteria = Expression.Equal(property, value);
                filter = And(filter, criteria);
            }
            if (!string.IsNullOrEmpty(albumFilter.FreeText))
            {
                var titleProperty = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("Title")!);
                var titleComparison = GetFreeTextComparisonExpression(titleProperty, albumFilter.FreeText);
                var albumArtistProperty = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("AlbumArtist")!);
                var artistComparison = GetFreeTextComparisonExpression(albumArtistProperty, albumFilter.FreeText);
                // A match in either the title or the album artist is enough.
                var freeTextCriteria = Expression.Or(titleComparison, artistComparison);
                if (filter != null)
                {
                    filter = AndAlso(filter, freeTextCriteria);
                }
                else
                {
                    filter = And(filter, freeTextCriteria);
                }
            }


            if (filter != null)
            {
                // Builds a call to Queryable.Where over the source expression, so the same
                // provider creates the filtered query.
                var resultExpression = Expression.Call(typeof(Queryable), "Where", new[] { albums.ElementType }, albums.Expression, Expression.Lambda<Func<AlbumViewModel, bool>>(filter, new[] { parameter }));
                return albums.Provider.CreateQuery<AlbumViewModel>(resultExpression);
            }
            return albums;
        }

        /// <summary>
        /// IndexOf with OrdinalIgnoreCase returning 0 or more means the text occurs anywhere,
        /// ignoring case; for example "beat" in "The Beatles" gives 4 and matches.
        /// </summary>
        private Expression GetFreeTextComparisonExpression(Expression propertyExpression, string freeText)
        {
            var searchValue = Expression.Constant(freeText);
            var stringComparison = Expression.Constant(StringComparison.OrdinalIgnoreCase);
            var indexOfCall = Expression.Call(propertyExpression, typeof(string).GetMethod("IndexOf", new[] { typeof(string), typeof(StringComparison) })!, searchValue, stringComparison);
            var compareExpression = Expression.Constant(0);
            return Expression.GreaterThanOrEqual(indexOfCall, compareExpression);
        }

        private Expression And(Expression? original, Expression addition)
        {
            return original == null ? addition : Expression.And(original, addition);
        }

        /// <summary>
        /// Expression.AndAlso skips the right operand when the left is false; here it is used only
        /// for the free-text criterion.
        /// </summary>
        private Expression AndAlso(Expression? original, Expression addition)
        {
            return original == null ? addition : Expression.AndAlso(original, addition);
        }
    }
}
