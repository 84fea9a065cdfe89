/*
 * Helpers that return fallbacks instead of throwing: enum text from DescriptionAttribute,
 * dictionary lookup with a default, and a forgiving dictionary builder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Utilities
{
	public static class EnumExtensions
	{
		public static string GetDescription(this Enum enumValue)
		{
			var fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
			// No field matches when ToString yields a number or a comma list, as for undefined or
			// combined flag values.
			if (fieldInfo == null)
			{
				return enumValue.ToString();
			}

			var attributes =
				(DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

			return attributes.Length > 0 ? attributes[0].Description : enumValue.ToString();
		}

		public static TV GetValue<TK, TV>(this IDictionary<TK, TV> dict, TK key, TV defaultValue = default(TV))
		{
			TV value;

			if (key != null && dict.TryGetValue(key, out value))
			{
				return value;
			}

			return defaultValue;
		}

		public static Dictionary<TKey, TV> ToDictionaryForgiving<TV, TKey>(this IEnumerable<TV> enumerable, Func<TV, TKey> selector)
		{
			var dict = new Dictionary<TKey, TV>();
			foreach (var x in enumerable)
			{
				var key = selector(x);
				// Null keys are skipped and the first item per key wins; later duplicates are
				// dropped.
				if (key != null && !dict.ContainsKey(key))
				{
					dict[key] = x;
				}
			}

			return dict;
		}
	}
}
