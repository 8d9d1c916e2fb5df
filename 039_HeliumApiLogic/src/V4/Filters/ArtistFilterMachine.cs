/*
 * Filters artist view models in memory by turning the set ArtistFilter fields (favourite flag,
 * minimum rating and a free-text match on the name) into one predicate expression applied through
 * Queryable.Where. The query is deferred and runs only when enumerated; with no fields set, every
 * artist is returned.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.ViewModels;
using System.Linq.Expressions;

namespace Helium.Api.Logic.V4.Filters
{
    public class ArtistFilterMachine
    {
        public IQueryable<ArtistViewModel> Filter(IEnumerable<ArtistViewModel> artistViewModelList, ArtistFilter artistFilter)
        {
            var artists = artistViewModelList.AsQueryable();
            Expression? filter = null;
            // Every criterion is built on this single parameter so the lambda below binds them
            // all.
            var parameter = Expression.Parameter(typeof(ArtistViewModel), "artist");
            if (artistFilter.IsFavourite.HasValue)
            {
                // Property names are resolved by reflection at run time, so a rename on
                // ArtistViewModel fails here rather than at compile time.
                var property = Expression.Property(parameter, typeof(ArtistViewModel).GetProperty("IsFavourite")!);
                var value = Expression.Constant(artistFilter.IsFavourite);
                filter = Expression.Equal(property, value);
            }
            if (artistFilter.MinRating.HasValue)
            {
                var property = Expression.Property(parameter, typeof(ArtistViewModel).GetProperty("Rating")!);
                var value = Expression.Constant(artistFilter.MinRating);
                // Inclusive lower bound: MinRating 4 keeps ratings of 4 or higher.
                var criteria = Expression.GreaterThanOrEqual(property, value);
                filter = And(filter, criteria);
            }
            if (!string.IsNullOrEmpty(artistFilter.FreeText))
            {
                var nameProperty = Expression.Property(parameter, typeof(ArtistViewModel).GetProperty("Name")!);
                var freeTextCriteria = GetFreeTextComparisonExpression(nameProperty, artistFilter.FreeText);
                // With an earlier criterion, the name match is joined by short-circuit AndAlso;
                // otherwise it becomes the whole filter.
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
                var resultExpression = Expression.Call(typeof(Queryable), "Where", new[] { artists.ElementType }, artists.Expression, Expression.Lambda<Func<ArtistViewModel, bool>>(filter, new[] { parameter }));
                return artists.Provider.CreateQuery<ArtistViewModel>(resultExpression);
            }
            return artists;
        }

        /// <summary>
        /// Case-insensitive ordinal containment: IndexOf of "mad" in "Madonna" returns 0, which
        /// passes the &gt;= 0 test.
        /// </summary>
        private Expression GetFreeTextComparisonExpression(Expression propertyExpression, string freeText)
        {
            var searchValue = Expression.Constant(freeText);
            var stringComparison = Expression.Constant(StringComparison.OrdinalIgnoreCase);
            var indexOfCall = Expression.Call(propertyExpression, typeof(string).GetMethod("IndexOf", new[] { typeof(string), typeof(StringComparison) })!, searchValue, stringComparison);
            var compareExpression = Expression.Constant(0);
            return Expression.GreaterThanOrEqual(indexOfCall, compareExpression);
        }

        /// <summary>
        /// Returns the addition alone when nothing precedes it; otherwise joins with
        /// non-short-circuit Expression.And.
        /// </summary>
        private Expression And(Expression? original, Expression addition)
        {
            return original == null ? addition : Expression.And(original, addition);
        }

        private Expression AndAlso(Expression? original, Expression addition)
        {
            return original == null ? addition : Expression.AndAlso(original, addition);
        }
    }
}
