/*
 * Moves a date forward, or back when backDate is set, by the span a ServicePlanPeriod names. Years
 * and months use calendar arithmetic, while weeks and days use fixed day counts.
 */
using System;

namespace garsaro.shared.Tools
{
    public static class ServiceDateTimeExtensions
    {
        public static DateTime AddWeeks(this DateTime date, int w)
        {
            // Seven days per week; a negative w moves the date back.
            return date.AddDays(w * 7);
        }

        public static DateTime AddServicePlanPeriod(this DateTime date, ServicePlanPeriod period, bool backDate = false)
        {
            // This sign multiplies every count below, so each case works in both directions.
            int ajst = backDate ? -1 : 1;


            // AddYears and AddMonths keep the day of the month but cap it at the target month's
            // length, so a step forward and a step back may not cancel. For example, 31 January
            // plus EveryMonth is 28 February in a non-leap year, and backdating that by EveryMonth
            // gives 28 January. Likewise, 29 February plus one year becomes 28 February.
            switch (period)
            {
                //Years
                case ServicePlanPeriod.Every10Years: return date.AddYears(10 * ajst);
                case ServicePlanPeriod.Every9Years: return date.AddYears(9 * ajst);
                case ServicePlanPeriod.Every8Years: return date.AddYears(8 * ajst);
                case ServicePlanPeriod.Every7Years: return date.AddYears(7 * ajst);
                case ServicePlanPeriod.Every6Years: return date.AddYears(6 * ajst);
                case ServicePlanPeriod.Every5Years: return date.AddYears(5 * ajst);
                case ServicePlanPeriod.Every4Years: return date.AddYears(4 * ajst);
                case ServicePlanPeriod.Every3Years: return date.AddYears(3 * ajst);
                case ServicePlanPeriod.Every2Years: return date.AddYears(2 * ajst);
                //Months
                case ServicePlanPeriod.Every23Month: return date.AddMonths(23 * ajst);
                case ServicePlanPeriod.Every22Month: return date.AddMonths(22 * ajst);
                case ServicePlanPeriod.Every21Month: return date.AddMonths(21 * ajst);
                case ServicePlanPeriod.Every20Month: return date.AddMonths(20 * ajst);
                case ServicePlanPeriod.Every19Month: return date.AddMonths(19 * ajst);
                case ServicePlanPeriod.Every18Month: return date.AddMonths(18 * ajst);
                case ServicePlanPeriod.Every17Month: return date.AddMonths(17 * ajst);
                case ServicePlanPeriod.Every16Month: return date.AddMonths(16 * ajst);
                case ServicePlanPeriod.Every15Month: return date.AddMonths(15 * ajst);
                case ServicePlanPeriod.Every14Month: return date.AddMonths(14 * ajst);
                case ServicePlanPeriod.Every13Month: return date.AddMonths(13 * ajst);
                case ServicePlanPeriod.Every12Month: return date.AddMonths(12 * ajst);
                case ServicePlanPeriod.Every11Month: return date.AddMonths(11 * ajst);
                case ServicePlanPeriod.Every10Month: return date.AddMonths(10 * ajst);
                case ServicePlanPeriod.Every9Month: return date.AddMonths(9 * ajst);
                case ServicePlanPeriod.Every8Month: return date.AddMonths(8 * ajst);
                case ServicePlanPeriod.Every7Month: return date.AddMonths(7 * ajst);
                case ServicePlanPeriod.Every6Month: return date.AddMonths(6 * ajst);
                case ServicePlanPeriod.Every5Month: return date.AddMonths(5 * ajst);
                case ServicePlanPeriod.Every4Month: return date.AddMonths(4 * ajst);
                case ServicePlanPeriod.Every3Month: return date.AddMonths(3 * ajst);
                case ServicePlanPeriod.Every2Month: return date.AddMonths(2 * ajst);
                case ServicePlanPeriod.EveryMonth: return date.AddMonths(1 * ajst);
                //Weeks
                case ServicePlanPeriod.Every2Week: return date.AddWeeks(2 * ajst);
                // Week periods go through AddWeeks, so Every2Week adds or removes exactly 14 days.
                case ServicePlanPeriod.EveryWeek: return date.AddWeeks(1 * ajst);
                case ServicePlanPeriod.Every2Day: return date.AddDays(2 * ajst);
                case ServicePlanPeriod.Daily: return date.AddDays(1 * ajst);
            }
            // Any period without a case, including values outside the listed ones, returns the
            // date unchanged.
            return date;
        }
    }
}
