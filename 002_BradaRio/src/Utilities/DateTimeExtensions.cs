/*
 * Date helpers that snap times to fixed buckets, phrase the gap between two times through
 * translated format strings, and convert UTC to local time.
 */
using System;
using Android.OS;
using Xamarin.Forms;

namespace BradaRio.Utilities
{
	public static class DateTimeExtensions
	{
		/// <summary>
		/// Subtracts ticks modulo span and keeps Kind; with a 15-minute span, 10:37 becomes 10:30.
		/// </summary>
		public static DateTime RoundDown(this DateTime src, TimeSpan span)
		{
			return new DateTime(src.Ticks - (src.Ticks % span.Ticks), src.Kind);
		}
		
		public static DateTime RoundDownAndCenter(this DateTime src, TimeSpan span)
		{
			// Adds half a span after rounding down: 10:37 with a 15-minute span gives 10:37:30,
			// the middle of its bucket.
			return new DateTime(src.Ticks - (src.Ticks % span.Ticks) + span.Ticks / 2, src.Kind);
		}
		
		public static string HumanReadableTimeDifference(this DateTime a, DateTime b)
		{
			var min = a < b ? a : b;
			var max = a < b ? b : a;

			var timeDifference = max - min;

			// Checked from the largest unit down, each test strictly greater: 45 days gives 1
			// month, while exactly 30 days falls to the day branch.
			if (timeDifference.TotalDays > 30)
			{
				return string.Format(Translations.Translations.MonthsAgo, (int)(timeDifference.TotalDays / 30));
			}
			if (timeDifference.TotalHours > 24)
			{
				return string.Format(Translations.Translations.DaysAgo, (int)(timeDifference.TotalHours / 24));
			}
			if (timeDifference.TotalMinutes > 60)
			{
				return string.Format(Translations.Translations.HoursAgo, (int)(timeDifference.TotalMinutes / 60));
			}
			if (timeDifference.TotalSeconds > 60)
			{
				return string.Format(Translations.Translations.MinutesAgo, (int)(timeDifference.TotalSeconds / 60));
			}

			return string.Format(Translations.Translations.SecondsAgo, timeDifference.Seconds);
		}

		public static DateTime ToLocalTimeWrapper(this DateTime utcDateTime)
		{
			//For android 14, it was impossible to get the LocalStandardTime based on the phone's epoch times in UTC 
			//More examples: https://github.com/dotnet/runtime/issues/28799
			if ((int)(Build.VERSION.SdkInt) > 33) //33 = android 13
			{
				var localTime = DependencyService.Get<ILocalTime>();
				return localTime.ToLocalTime(utcDateTime);
			}

			// Below API 34, this uses DateTime.ToLocalTime, which treats an Unspecified Kind as
			// UTC.
			return utcDateTime.ToLocalTime();
		}
	}
}
