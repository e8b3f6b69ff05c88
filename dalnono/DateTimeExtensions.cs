namespace dalnono;

public static class DateTimeExtensions
{
    /// <summary>
    /// The last day of the date's month at 23:59, the end that the readers use for a report month.
    /// </summary>
    public static DateTime LastDateInMonth(this DateTime date)
    {
        return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month)).AddHours(23).AddMinutes(59);
    }
}
