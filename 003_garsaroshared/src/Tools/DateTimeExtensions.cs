/*
 * Extension helpers for plain and nullable DateTime values. They estimate a clock offset, parse
 * text without throwing, and compare or order by date alone, where a missing value sorts before
 * any present one.
 */
using System;

namespace garsaro.shared.Tools
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns how many seconds UTC now is ahead of the given time; for example, a device 10 s
        /// behind gives 10. A gap within 2 s, or a null, gives 0.
        /// </summary>
        public static double TimeOffsetInSeconds(this DateTime? deviceTime)
        {
            var remoteOffset = 0.0;
            if (deviceTime.HasValue)
            {
                var d = (DateTime.UtcNow - deviceTime.Value.ToUniversalTime()).TotalSeconds;
                if (Math.Abs(d) > 2)
                    remoteOffset = d;
            }
            return remoteOffset;
        }

        public static DateTime? TryParseDateTime(this string dateTime)
        {
            DateTime? dt = null;
            // Parses with the current culture; null or unparsable text yields null.
            if (dateTime != null && DateTime.TryParse(dateTime, out var result))
                dt = result;
            return dt;
        }

        public static bool DateEqual(this DateTime dateTime1, DateTime dateTime2) 
            => dateTime1.Date.Equals(dateTime2.Date);
        public static bool DateEqual(this DateTime dateTime1, DateTime? dateTime2)
            => dateTime2.HasValue && dateTime1.Date.Equals(dateTime2.Value.Date);
        /// <summary>
        /// Two nulls count as equal, and exactly one null counts as unequal.
        /// </summary>
        public static bool DateEqual(this DateTime? dateTime1, DateTime? dateTime2)
            => dateTime1.HasValue == dateTime2.HasValue ? !dateTime1.HasValue || dateTime1.Value.Date.Equals(dateTime2.Value.Date) : false;

        public static int DateCompareTo(this DateTime dateTime1, DateTime dateTime2)
            => dateTime1.Date.CompareTo(dateTime2.Date);
        public static int DateCompareTo(this DateTime? dateTime1, DateTime dateTime2)
            => dateTime1?.Date.CompareTo(dateTime2.Date) ?? -1;
        public static int DateCompareTo(this DateTime dateTime1, DateTime? dateTime2)
            => dateTime2.HasValue ? dateTime1.Date.CompareTo(dateTime2.Value.Date) : 1;
        /// <summary>
        /// Both null gives 0, and only the second null gives 1. Otherwise it defers to the
        /// nullable-first overload, which returns -1 when only the first is null.
        /// </summary>
        public static int DateCompareTo(this DateTime? dateTime1, DateTime? dateTime2)
            => dateTime2 != null ? dateTime1.DateCompareTo(dateTime2.Value) : dateTime1 != null ? 1 : 0;
    }
}
