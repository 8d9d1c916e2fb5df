namespace ZalreLia.Abstractions.Structs;

/// <summary>
/// Year, month and day of a tag date; zero in a field means that part is absent.
/// </summary>
public struct ImDate
{
    public int Year;
    public int Month;
    public int Day;
    public int Hours;
    public int Minutes;
    public int Seconds;

    /// <summary>
    /// Initializes a new instance of the <see cref="ImDate"/> struct.
    /// </summary>
    /// <param name="year"></param>
    public ImDate(int year = 0)
    {
        Year = year;
        Month = 0;
        Day = 0;
        Hours = 0;
        Minutes = 0;
        Seconds = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImDate"/> struct.
    /// </summary>
    /// <param name="year"></param>
    /// <param name="month"></param>
    /// <param name="day"></param>
    public ImDate(int year = 0, int month = 0, int day = 0)
    {
        Year = year;
        Month = month;
        Day = day;
        Hours = 0;
        Minutes = 0;
        Seconds = 0;
    }

    /// <summary>
    /// Leaves the time fields untouched.
    /// </summary>
    public void Assign(int year, int month, int day)
    {
        Year = year;
        Month = month;
        Day = day;
    }

    /// <summary>
    /// Gets whether Year, Month and Day are all unset (zero or less).
    /// </summary>
    public readonly bool IsEmpty => Year <= 0 && Month <= 0 && Day <= 0;

    /// <summary>
    /// Returns a string representation of the structure in "MM-DD" format,
    /// combining the 'Month' and 'Day' fields with a hyphen separator.
    /// </summary>
    /// <returns>A string formatted as "MM-DD", representing the combined Month and Day fields.</returns>
    public readonly string MonthDayPart()
    {
        // Day alone is never written; a zero day with a valid month gives "07-00".
        if (Month <= 0)
        {
            return string.Empty;
        }
        return $"{Month:D2}-{Day:D2}";
    }

    /// <summary>
    /// Assigns the month and day parts from a formatted string to the corresponding struct fields.
    /// </summary>
    /// <param name="mmdd">A string representing the month and day, separated by a hyphen.
    /// For example, "07-24" represents July 24.</param>
    public void AssignMonthDatePart(string mmdd)
    {
        if (string.IsNullOrWhiteSpace(mmdd))
        {
            return;
        }
        // Only the first hyphen splits, so "07-24-x" leaves "24-x" as the day, which fails to
        // parse.
        int pos = mmdd.IndexOf("-", System.StringComparison.CurrentCultureIgnoreCase);
        if (pos == -1)
        {
            return;
        }
        var monthPart = mmdd.Substring(0, pos);
        var dayPart = mmdd.Substring(pos + 1);
        // A part that does not parse becomes 0 rather than keeping the old value.
        int.TryParse(monthPart, out var monthValue);
        Month = monthValue;
        int.TryParse(dayPart, out int dayValue);
        Day = dayValue;
    }

    /// <summary>
    /// Parses a date and time string and assigns the extracted components (year, month, day, hours,
    /// minutes, seconds) to the corresponding fields of the structure.
    /// </summary>
    /// <param name="data">
    /// The input string in one of the following supported formats:
    /// - YYYY
    /// - MM-DD
    /// - YYYY-MM
    /// - YYYY-MM-DD
    /// - YYYY-MM-DD hh
    /// - YYYY-MM-DD hh:mm
    /// - YYYY-MM-DD hh:mm:ss
    /// Components not present are set to 0.
    /// </param>
    public void Populate(string data)
    {
        string year = "";
        string month = "";
        string day = "";
        string hour = "";
        string minutes = "";
        string seconds = "";
        // perform matching on data, month and day values may not be zero padded with anormal strptime
        switch (data.Length)
        {
            case 4: // matches YYYY
                year = data;
                break;
            case 5: // matches MM-DD
                // "7-24" has length 4 and is taken as a year, so MM-DD must be zero padded.
                month = data.Substring(0, 2);
                day = data.Substring(3, 2);
                break;
            case 7:
            case 8:
            case 9: // matches YYYY-MM
                year = data.Substring(0, 4);
                month = data.Substring(5, 2);
                break;
            case 10:
            case 11:
            case 12: // matches YYYY-MM-DD
                year = data.Substring(0, 4);
                month = data.Substring(5, 2);
                day = data.Substring(8, 2);
                break;
            case 13:
            case 14:
            case 15: // matches YYYY-MM-DD hh
                year = data.Substring(0, 4);
                month = data.Substring(5, 2);
                day = data.Substring(8, 2);
                hour = data.Substring(11, 2);
                break;
            case 16:
            case 17:
            case 18: // matches YYYY-MM-DD hh:mm
                year = data.Substring(0, 4);
                month = data.Substring(5, 2);
                day = data.Substring(8, 2);
                hour = data.Substring(11, 2);
                minutes = data.Substring(14, 2);
                break;
            case 19:
            case 20: // matches YYYY-MM-DD hh:mm:ss
                year = data.Substring(0, 4);
                month = data.Substring(5, 2);
                day = data.Substring(8, 2);
                hour = data.Substring(11, 2);
                minutes = data.Substring(14, 2);
                seconds = data.Substring(17, 2);
                break;
        }
        Year = int.TryParse(year, out var outParsed) ? outParsed : 0;
        Month = int.TryParse(month, out outParsed) ? outParsed : 0;
        Day = int.TryParse(day, out outParsed) ? outParsed : 0;
        Hours = int.TryParse(hour, out outParsed) ? outParsed : 0;
        Minutes = int.TryParse(minutes, out outParsed) ? outParsed : 0;
        Seconds = int.TryParse(seconds, out outParsed) ? outParsed : 0;

        //boundary checking to validate data
        if (Year > 9999) { Year = 9999; } // max year
        // Day, hour, minute and second are not range checked.
        if (Month is < 1 or > 12) { Month = 0; } // invalid month
    }
}
