/*
 * Turns an ArtistFilter into an expression-tree predicate over ArtistViewModel and applies it with
 * Queryable.Where to the in-memory list. The filter can test the favourite flag, a minimum rating
 * and a case-insensitive substring search on Name. Set values are combined with the And and
 * AndAlso helpers, which pass the new condition through when nothing precedes it. With no value
 * set, the list is returned unfiltered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Logic.V4.Filters;

public class ArtistFilterMachine
{
    public IQueryable<ArtistViewModel> Filter(IEnumerable<ArtistViewModel> artistViewModelList, ArtistFilter artistFilter)
    {
        var entityAsQueryable = artistViewModelList.AsQueryable();

        Expression? expression = null;

        var paramExpr = Expression.Parameter(typeof(ArtistViewModel), "artist");

        if (artistFilter.IsFavourite.HasValue)
        {
            var left = Expression.Property(paramExpr, typeof(ArtistViewModel).GetProperty("IsFavourite") !);
            var right = Expression.Constant(artistFilter.IsFavourite);
            expression = Expression.Equal(left, right);
        }

        if (artistFilter.MinRating.HasValue)
        {
            var left = Expression.Property(paramExpr, typeof(ArtistViewModel).GetProperty("Rating") !);
            var right = Expression.Constant(artistFilter.MinRating.Value);
            var comparison = Expression.GreaterThanOrEqual(left, right);

            // Expression.And evaluates both sides; the artist's Rating must be at least MinRating.
            expression = And(expression, comparison);
        }

        if (!string.IsNullOrEmpty(artistFilter.FreeText))
        {
            var propertyExpression = Expression.Property(paramExpr, typeof(ArtistViewModel).GetProperty("Name") !);
            var titleComparison = GetFreeTextComparisonExpression(propertyExpression, artistFilter.FreeText);

            // When earlier conditions exist, AndAlso skips the name search for artists that
            // already fail them; otherwise And returns the search test alone.
            if (expression is not null)
            {
                expression = AndAlso(expression, titleComparison);
            }
            else
            {
                expression = And(expression, titleComparison);
            }
        }

        if (expression is not null)
        {
            // Wraps the predicate in a Queryable.Where call; the resulting query is deferred until
            // it is enumerated.
            var methodCallExpression = Expression.Call(
                typeof(Queryable),
                "Where",
                new[] { entityAsQueryable.ElementType },
                entityAsQueryable.Expression,
                Expression.Lambda<Func<ArtistViewModel, bool>>(expression, paramExpr));

            return entityAsQueryable.Provider.CreateQuery<ArtistViewModel>(methodCallExpression);
        }
        else
        {
            return entityAsQueryable;
        }
    }

    /// <summary>
    /// Builds property.IndexOf(freeText, OrdinalIgnoreCase) &gt;= 0, so "beat" matches the name
    /// "The Beatles".
    /// </summary>
    private Expression GetFreeTextComparisonExpression(Expression propertyExpression, string freeText)
    {
        const StringComparison comparer = StringComparison.OrdinalIgnoreCase;

        var freeTextExpression = Expression.Constant(freeText);
        var comparerExpression = Expression.Constant(comparer);

        var indexOfCall = Expression.Call(propertyExpression, typeof(string).GetMethod("IndexOf", new[] { typeof(string), typeof(StringComparison) }) !, freeTextExpression, comparerExpression);
        var zeroExpression = Expression.Constant(0);
        return Expression.GreaterThanOrEqual(indexOfCall, zeroExpression);
    }

    /// <summary>
    /// Returns addition alone when there is no prior condition; otherwise joins with the
    /// non-short-circuit Expression.And.
    /// </summary>
    private Expression And(Expression? original, Expression addition)
    {
        if (original is null)
        {
            return addition;
        }

        return Expression.And(original, addition);
    }

    /// <summary>
    /// Like And, but joins with the short-circuit AndAlso.
    /// </summary>
    private Expression AndAlso(Expression? original, Expression addition)
    {
        if (original is null)
        {
            return addition;
        }

        return Expression.AndAlso(original, addition);
    }
}
