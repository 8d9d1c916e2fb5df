/*
 * Exposes year listings under the years path: all years, plus the years, months and dates at which
 * items were added or played. Each listing is returned as JSON straight from the years repository.
 * The module derives from the secure base, so every route here answers 401 Unauthorized until a
 * user is authenticated. Routes taking only a year cast the dynamic segment to int, while the
 * year-and-month routes bind both segments into a YearMonthRequest by name.
 */
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Nancy;
using Nancy.ModelBinding;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api.Modules
{
    /// <summary>
    /// Represents the year module
    /// </summary>
    public class YearModule : HeliumApiSecureModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="YearModule" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public YearModule(IApiYearsRepository repository) : base("years")
        {
            Get["/"] = _ =>
                {
                    var years = repository.GetYears();
                    return Response.AsJson(years);
                };

            Get["/added/"] = _ =>
                {
                    var years = repository.GetAddedYears();
                    return Response.AsJson(years);
                };

            Get["/added/{year}"] = p =>
                {
                    var year = (int) p.year;
                    var months = repository.GetAddedMonths(year);
                    return Response.AsJson(months);
                };

            Get["/added/{year}/{month}"] = _ =>
                {
                    // Binding copies the year and month segments into the request by property name
                    // and passes them on unchanged, with no range check.
                    var request = this.Bind<YearMonthRequest>();
                    var dates = repository.GetAddedDates(request.Year, request.Month);
                    return Response.AsJson(dates);
                };

            Get["/played/"] = _ =>
                {
                    var years = repository.GetPlayedYears();
                    return Response.AsJson(years);
                };

            Get["/played/{year}"] = p =>
                {
                    var year = (int) p.year;
                    var months = repository.GetPlayedMonths(year);
                    return Response.AsJson(months);
                };

            Get["/played/{year}/{month}"] = _ =>
                {
                    var request = this.Bind<YearMonthRequest>();
                    var dates = repository.GetPlayedDates(request.Year, request.Month);
                    return Response.AsJson(dates);
                };
        }
    }
}
