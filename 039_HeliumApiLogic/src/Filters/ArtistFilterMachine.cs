/*
 * Applies an ArtistFilter to an in-memory artist list by building one expression-tree predicate
 * from the fields that are set and wrapping it in a deferred Where query. Favourite, minimum
 * rating, an only-with-tracks switch and a case-insensitive name search each contribute a
 * condition; with none set, the list comes back unfiltered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Logic.Filters
{
    public class ArtistFilterMachine
    {
        public IQueryable<ArtistViewModel> Filter(IEnumerable<ArtistViewModel> artistViewModelList, ArtistFilter artistFilter)
        {
            IQueryable<ArtistViewModel> queryable = artistViewModelList.AsQueryable();

            Expression bodyFinal = null;
            // Every condition references this one parameter instance so they can share the final
            // lambda.
            var parameter = Expression.Parameter(typeof(ArtistViewModel), "artist");

            if (artistFilter.IsFavourite != null)
            {
                var favourite = Expression.Property(parameter, typeof(ArtistViewModel).GetProperty("IsFavourite"));
                var value = Expression.Constant(artistFilter.IsFavourite);
                bodyFinal = Expression.Equal(favourite, value);
            }

            if (artistFilter.MinRating != null)
            {
                var ratingProperty = Expression.Property(parameter, typeof(ArtistViewModel).GetProperty("Rating"));
                var value = Expression.Constant(artistFilter.MinRating);
                // Rating must be greater than or equal to MinRating; a Rating equal to the minimum
                // passes.
                var ratingCondition = Expression.GreaterThanOrEqual(ratingProperty, value);
                bodyFinal = And(bodyFinal, ratingCondition);
            }

            // A null OnlyWithTracks counts as false, so this condition is added only when it is
            // explicitly true.
            if ((artistFilter.OnlyWithTracks ?? false) == true)
            {
                var totalItemsProperty = Expression.Property(parameter, typeof(ArtistViewModel).GetProperty("TotalItems"));
                var value = Expression.Constant(0);
                // Keeps artists with TotalItems of 1 or more; an artist with 0 is dropped.
                var totalItemsCondition = Expression.GreaterThan(totalItemsProperty, value);
                bodyFinal = And(bodyFinal, totalItemsCondition);
            }

            if (string.IsNullOrEmpty(artistFilter.FreeText) == false)
            {
                var nameProperty = Expression.Property(parameter, typeof(ArtistViewModel).GetProperty("Name"));
                var freeTextConditionParam = GetFreeTextComparisonExpression(nameProperty, artistFilter.FreeText);

                // Free text joins earlier conditions with AndAlso, or stands alone when it is the
                // first condition.
                if (bodyFinal != null)
                    bodyFinal = AndAlso(bodyFinal, freeTextConditionParam);
                else
                    bodyFinal = And(bodyFinal, freeTextConditionParam);
            }

            if (bodyFinal != null)
            {
                // Wraps the predicate in a Queryable.Where call on the source expression; the
                // provider creates the query, which runs only when enumerated.
                var sortLambda = Expression.Call(typeof(Queryable), "Where", new[] { queryable.ElementType },
                    queryable.Expression, Expression.Lambda<Func<ArtistViewModel, bool>>(bodyFinal, parameter));
                return queryable.Provider.CreateQuery<ArtistViewModel>(sortLambda);
            }

            return queryable;
        }

        /// <summary>
        /// Produces Name.IndexOf(freeText, OrdinalIgnoreCase) &gt;= 0: "zep" matches "Led Zeppelin"
        /// at index 4, whatever the case. A null Name throws when the query runs.
        /// </summary>
        private Expression GetFreeTextComparisonExpression(Expression propertyExpression, string freeText)
        {
            var indexOfValue = Expression.Constant(freeText);
            var stringComparisonValue = Expression.Constant(StringComparison.OrdinalIgnoreCase);

            var callExpression = Expression.Call(propertyExpression,
                typeof(string).GetMethod("IndexOf", new[] { typeof(string), typeof(StringComparison) }), indexOfValue,
                stringComparisonValue);
            return Expression.GreaterThanOrEqual(callExpression, Expression.Constant(0));
        }

        /// <summary>
        /// Returns the addition alone when no condition exists yet, otherwise joins both with
        /// Expression.And.
        /// </summary>
        private Expression And(Expression original, Expression addition)
        {
            if (original == null)
                return addition;

            return Expression.And(original, addition);
        }

        /// <summary>
        /// Same null handling as And, but joins with the short-circuit AndAlso.
        /// </summary>
        private Expression AndAlso(Expression original, Expression addition)
        {
            if (original == null)
                return addition;

            return Expression.AndAlso(original, addition);
        }
    }
}
