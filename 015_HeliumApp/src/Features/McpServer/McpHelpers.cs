/*
 * Static helpers turn stored values into text for MCP replies. Dates become invariant "yyyy-MM-dd
 * HH:mm" strings, or empty for DateTime.MinValue, and ratings map between a 0–255 scale and
 * half-star steps.
 */
using System;
using System.Globalization;
using Helium.Dal.Core.Helpers;

namespace Helium.App.Features.McpServer;

public static class McpDate
{
    public static string Format(DateTime date) =>
        date == DateTime.MinValue
            ? string.Empty
            : date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
}

public static class McpRating
{
    /// <summary>
    /// Each half star covers 25.5 units. For example, ToStars(128) gives 128 / 25.5 ≈ 5.02, which
    /// rounds to 5 half stars, so 2.5 stars.
    /// </summary>
    private const double UnitsPerHalfStar = 255.0 / 5.0 / 2.0;

    public static double ToStars(int heliumRating)
    {
        var clamped = Math.Clamp(heliumRating, 0, 255);
        var halfStars = Math.Round(clamped / UnitsPerHalfStar);
        return halfStars / 2.0;
    }

    public static int FromStars(double stars)
    {
        var clamped = Math.Clamp(stars, 0.0, 5.0);
        // Math.Round defaults to banker's rounding, so 1.25 stars becomes 2.5 and rounds to 2 half
        // stars, not 3.
        var halfStars = (int)Math.Round(clamped * 2.0);
        return HeliumHelpers.UpsizeRating(halfStars);
    }

    /// <summary>
    /// "0.#" drops a trailing zero, so 3 prints as "3" and 2.5 prints as "2.5".
    /// </summary>
    public static string Format(double stars) => stars.ToString("0.#", CultureInfo.InvariantCulture);
}
