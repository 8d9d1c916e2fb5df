/*
 * Packs a DateTime's calendar date into a 16-bit DOS date word, dropping the time of day.
 */
using System;

namespace ZalreLia.Helpers
{
    public static class DateTimeExtensions
    {
        public static UInt16 ToDosDateTime(this DateTime dateTime)
        {
            UInt32 day = (UInt32)dateTime.Day;
            UInt32 month = (UInt32)dateTime.Month;
            UInt32 year = (UInt32)(dateTime.Year - 1980);

            if(year > 127)
            {
                throw new ArgumentOutOfRangeException("Cannot represent the year.");
            }

            UInt32 result = 0;

            // Day fills bits 0-4, month bits 5-8 and the year offset bits 9-15; 15 March 2024
            // gives 15 | 96 | 22528 = 22639.
            result |= day;
            result |= (month << 5);
            result |= (year << 9);

            return (UInt16)result;
        }
    }
}
