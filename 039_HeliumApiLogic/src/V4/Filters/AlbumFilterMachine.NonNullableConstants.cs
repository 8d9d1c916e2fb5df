/*
 * Turns an AlbumFilter into an expression-tree predicate over AlbumViewModel and applies it as a
 * Queryable.Where on the in-memory list. Each filter value that is set adds one condition. The
 * conditions are joined with And, or with AndAlso for the free-text part, through helpers that
 * return the new condition unchanged when nothing precedes it. When no filter value is set, the
 * list comes back as an unfiltered queryable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Logic.V4.Filters;

public class AlbumFilterMachine
{
    public IQueryable<AlbumViewModel> Filter(
        IEnumerable<AlbumViewModel> albumViewModelList,
        AlbumFilter albumFilter)
    {
        var entityAsQueryable = albumViewModelList.AsQueryable();

        Expression? expression = null;

        var paramExpr = Expression.Parameter(typeof(AlbumViewModel), "album");

        if (albumFilter.IsFavourite.HasValue)
        {
            var left = Expression.Property(paramExpr, typeof(AlbumViewModel).GetProperty("IsFavourite")!);
            var right = Expression.Constant(albumFilter.IsFavourite);
            expression = Expression.Equal(left, right);
        }

        if (albumFilter.ReleaseType.HasValue)
        {
            var left = Expression.Property(paramExpr, typeof(AlbumViewModel).GetProperty("ReleaseType")!);
            var right = Expression.Constant(albumFilter.ReleaseType);
            var comparison = Expression.Equal(left, right);

            // Expression.And is the non-short-circuit logical and for booleans, so both sides are
            // evaluated for each album.
            expression = And(expression, comparison);
        }

        if (albumFilter.MinRating.HasValue)
        {
            var left = Expression.Property(paramExpr, typeof(AlbumViewModel).GetProperty("Rating")!);
            // Rating must be at least MinRating; ReleaseYear below must match exactly.
            var right = Expression.Constant(albumFilter.MinRating.Value);
            var comparison = Expression.GreaterThanOrEqual(left, right);

            expression = And(expression, comparison);
        }

        if (albumFilter.ReleaseYear.HasValue)
        {
            var left = Expression.Property(paramExpr, typeof(AlbumViewModel).GetProperty("ReleaseYear")!);
            var right = Expression.Constant(albumFilter.ReleaseYear.Value);
            var comparison = Expression.Equal(left, right);

            expression = And(expression, comparison);
        }

        if (!string.IsNullOrEmpty(albumFilter.FreeText))
        {
            var propertyExpression = Expression.Property(paramExpr, typeof(AlbumViewModel).GetProperty("Title")!);
            // Free text matches when it occurs in Title or in AlbumArtist, ignoring case;
            // Expression.Or evaluates both tests for each album.
            var titleComparison = GetFreeTextComparisonExpression(propertyExpression, albumFilter.FreeText);

            propertyExpression = Expression.Property(paramExpr, typeof(AlbumViewModel).GetProperty("AlbumArtist")!);
            var albumArtistComparison = GetFreeTextComparisonExpression(propertyExpression, albumFilter.FreeText);

            var orComparison = Expression.Or(titleComparison, albumArtistComparison);

            // When earlier conditions exist, the text test is joined with the short-circuit
            // AndAlso, so it runs only for albums that pass them; otherwise And simply returns the
            // text test.
            if (expression is not null)
            {
                expression = AndAlso(expression, orComparison);
            }
            else
            {
                expression = And(expression, orComparison);
            }
        }

        if (expression is not null)
        {
            // Builds Queryable.Where(source, album => expression) for the element type;
            // CreateQuery returns a deferred query, so the predicate runs only when the result is
            // enumerated.
            var methodCallExpression = Expression.Call(
                typeof(Queryable),
                "Where",
                new[] { entityAsQueryable.ElementType },
                entityAsQueryable.Expression,
                Expression.Lambda<Func<AlbumViewModel, bool>>(expression, paramExpr));

            return entityAsQueryable.Provider.CreateQuery<AlbumViewModel>(methodCallExpression);
        }
        else
        {
            return entityAsQueryable;
        }
    }

    /// <summary>
    /// Builds property.IndexOf(freeText, OrdinalIgnoreCase) &gt;= 0, a case-insensitive substring
    /// test: "abb" matches the title "Abbey Road" at index 0.
    /// </summary>
    private Expression GetFreeTextComparisonExpression(Expression propertyExpression, string freeText)
    {
        const StringComparison comparer = StringComparison.OrdinalIgnoreCase;

        var freeTextExpression = Expression.Constant(freeText);
        var comparerExpression = Expression.Constant(comparer);

        var indexOfCall = Expression.Call(propertyExpression, typeof(string).GetMethod("IndexOf", new[] { typeof(string), typeof(StringComparison) })!, freeTextExpression, comparerExpression);
        var zeroExpression = Expression.Constant(0);
        return Expression.GreaterThanOrEqual(indexOfCall, zeroExpression);
    }

    /// <summary>
    /// Returns addition alone when no condition exists yet, so the first filter value that is set
    /// becomes the whole predicate.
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
    /// Same as And, but joins with the short-circuit AndAlso.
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
