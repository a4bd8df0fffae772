using System;
using System.Globalization;

namespace SynoLia
{
    public static class DateTimeExtensions
    {
        // Week of the month, 1 for the week (Sunday to Saturday) that holds the 1st.
        public static int GetWeekOfMonth(this DateTime time)
        {
            DateTime first = new DateTime(time.Year, time.Month, 1);
            Calendar calendar = CultureInfo.InvariantCulture.Calendar;
            return calendar.GetWeekOfYear(time, CalendarWeekRule.FirstDay, DayOfWeek.Sunday)
                - calendar.GetWeekOfYear(first, CalendarWeekRule.FirstDay, DayOfWeek.Sunday) + 1;
        }
    }
}
