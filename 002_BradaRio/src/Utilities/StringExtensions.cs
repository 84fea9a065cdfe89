/*
 * Provides a Contains that takes a StringComparison, and a search for every non-overlapping
 * occurrence of a substring.
 */
using System;
using System.Collections.Generic;

namespace BradaRio.Utilities
{
    public static class StringExtensions
	{
		public static bool Contains(this String source, String toCheck, StringComparison comp) =>
			source.IndexOf(toCheck, comp) >= 0;

		public static IList<int> AllIndexesOf(this string str, string value, StringComparison comparisonType)
		{
			IList<int> indexes = new List<int>();
			if (String.IsNullOrEmpty(value) || String.IsNullOrEmpty(str))
			{
				return indexes;
			}

			int index = 0;

			while (true)
			{
				index = str.IndexOf(value, index, comparisonType);
				if (index == -1)
				{
					return indexes;
				}

				indexes.Add(index);
				// Skipping past the whole match prevents overlaps: "aaaa" with "aa" gives 0 and 2.
				index += value.Length;
			}
		}
	}
}
