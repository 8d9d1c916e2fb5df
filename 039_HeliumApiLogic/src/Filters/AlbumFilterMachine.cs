/*
 * Turns an AlbumFilter into one expression-tree predicate and applies it as a Where over an
 * in-memory album list. Each filter field that is set adds one condition joined to those before
 * it, and unset fields add nothing. The private helpers build the case-insensitive substring test
 * and join conditions, treating a null left side as no condition yet. The result is a deferred
 * query, evaluated only when the caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Logic.Filters
{
    public class AlbumFilterMachine
    {
        public IQueryable<AlbumViewModel> Filter(IEnumerable<AlbumViewModel> albumViewModelList, AlbumFilter albumFilter)
        {
            // AsQueryable gives an in-memory provider, so the expression built below is compiled
            // and run against the list on enumeration.
            IQueryable<AlbumViewModel> queryable = albumViewModelList.AsQueryable();

            // Stays null while no filter field is set; the check at the end relies on that to
            // return the list unfiltered.
            Expression bodyFinal = null;
            // Every condition references this single parameter instance, which lets them all sit
            // in one lambda.
            var parameter = Expression.Parameter(typeof(AlbumViewModel), "album");

            if(albumFilter.IsFavourite != null)
            {
                var favourite = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("IsFavourite"));
                var value = Expression.Constant(albumFilter.IsFavourite);
                bodyFinal = Expression.Equal(favourite, value);
            }

            if (albumFilter.ReleaseType != null)
            {
                var releaseTypeProperty = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("ReleaseType"));
                var value = Expression.Constant(albumFilter.ReleaseType);
                var releaseTypeCondition = Expression.Equal(releaseTypeProperty, value);
                bodyFinal = And(bodyFinal, releaseTypeCondition);
            }

            if (albumFilter.MinRating != null)
            {
                var ratingProperty = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("Rating"));
                var value = Expression.Constant(albumFilter.MinRating);
                // Keeps albums whose Rating is at least MinRating, so a Rating equal to the
                // minimum passes.
                var ratingCondition = Expression.GreaterThanOrEqual(ratingProperty, value);
                bodyFinal = And(bodyFinal, ratingCondition);
            }

            if (albumFilter.ReleaseYear != null)
            {
                var yearProperty = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("ReleaseYear"));
                var value = Expression.Constant(albumFilter.ReleaseYear);
                var yearCondition = Expression.Equal(yearProperty, value);
                bodyFinal = And(bodyFinal, yearCondition);
            }

            if (string.IsNullOrEmpty(albumFilter.FreeText) == false)
            {
                var titleProperty = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("Title"));
                var titleCondition = GetFreeTextComparisonExpression(titleProperty, albumFilter.FreeText);

                var albumArtistProperty = Expression.Property(parameter, typeof(AlbumViewModel).GetProperty("AlbumArtist"));
                var albumArtistCondition = GetFreeTextComparisonExpression(albumArtistProperty, albumFilter.FreeText);

                // Combine the two conditions so that either the album artist OR the title may match
                var freeTextConditionParam = Expression.Or(titleCondition, albumArtistCondition);

                // With earlier conditions present the free-text group is joined with AndAlso;
                // otherwise it becomes the whole predicate.
                if (bodyFinal != null)
                    bodyFinal = AndAlso(bodyFinal, freeTextConditionParam);
                else
                    bodyFinal = And(bodyFinal, freeTextConditionParam);
            }

            if (bodyFinal != null)
            {
                // Builds a Queryable.Where call over the source expression with the finished
                // predicate and lets the provider wrap it as a new query.
                var sortLambda = Expression.Call(typeof(Queryable), "Where", new[] { queryable.ElementType },
                    queryable.Expression, Expression.Lambda<Func<AlbumViewModel, bool>>(bodyFinal, parameter));
                return queryable.Provider.CreateQuery<AlbumViewModel>(sortLambda);
            }

            return queryable;
        }

        /// <summary>
        /// Builds property.IndexOf(freeText, OrdinalIgnoreCase) &gt;= 0, a case-insensitive
        /// substring test: "beat" matches "The Beatles" because IndexOf returns 4. The property
        /// value is the instance the call runs on, so a null value throws when the query runs.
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
        /// Joins two conditions with Expression.And; a null original means nothing was added yet,
        /// so the addition alone is returned.
        /// </summary>
        private Expression And(Expression original, Expression addition)
        {
            if (original == null)
                return addition;

            return Expression.And(original, addition);
        }

        private Expression AndAlso(Expression original, Expression addition)
        {
            if (original == null)
                return addition;

            return Expression.AndAlso(original, addition);
        }
    }
}
