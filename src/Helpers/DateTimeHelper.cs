/*
 * Gives the Russian prepositional-case name of the month after the given date; for example, any
 * December date yields "январе".
 */
using System;

namespace CaltaNia.Helpers
{
    public static class DateTimeHelper
    {
        public static string GetMonthForGauge(this DateTime dateTime)
        {
            // AddMonths clamps the day, so the last day of January still lands in February rather
            // than skipping to March.
            var date = dateTime.AddMonths(1);
            switch (date.Month)
            {
                case 1:
                    return "январе";
                case 2:
                    return "феврале";
                case 3:
                    return "марте";
                case 4:
                    return "апреле";
                case 5:
                    return "мае";
                case 6:
                    return "июне";
                case 7:
                    return "июле";
                case 8:
                    return "августе";
                case 9:
                    return "сентябре";
                case 10:
                    return "октябре";
                case 11:
                    return "ноябре";
                case 12:
                    return "декабре";
            }

            return date.ToString("MMMM");
        }
    }
}
