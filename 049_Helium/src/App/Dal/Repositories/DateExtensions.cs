/*
 * Steps a date back one day at a time until it falls on the current culture's first weekday,
 * keeping its time.
 */
using System;
using System.Threading;
namespace Helium.App.Dal.Repositories;

public static class DateExtensions
{
    public static DateTime FirstDateInWeek(this DateTime dt)
    {
        while (dt.DayOfWeek != Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
            dt = dt.AddDays(-1);

        return dt;
    }
}
