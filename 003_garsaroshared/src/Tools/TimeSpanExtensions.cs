/*
 * Turns a TimeSpan's whole days into approximate years and months, truncating: 400 days gives 1
 * year and 13 months.
 */
using System;

namespace garsaro.shared.Tools
{
	public static class TimeSpanExtensions
	{
		public static int GetYears(this TimeSpan timespan)
		{
			return (int)(timespan.Days / 365.2425);
		}

		public static int GetMonths(this TimeSpan timespan)
		{
			return (int)(timespan.Days / 30.436875);
		}
	}
}
