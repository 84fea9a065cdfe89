/*
 * Serves settings from static dictionaries keyed by (category, type), filled from the Setting
 * table on first lookup. A row with a non-blank StringValue goes to the string dictionary and any
 * other row to the double dictionary. So each row answers only one GetSetting overload, and the
 * other overload returns the default. Database changes are seen only after
 * PreloadAllSettings(true).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradaRio.Enums;
using BradaRio.Models;

namespace BradaRio.Utilities
{
    public class SettingsUtil
	{
		static Dictionary<Tuple<string, string>, double> _allDoubleSettings;
		static Dictionary<Tuple<string, string>, string> _allStringSettings;

		public static void PreloadAllSettings(bool force = false)
		{
			if (_allDoubleSettings != null && _allStringSettings != null && !force)
				return;

			_allDoubleSettings = new Dictionary<Tuple<string, string>, double>();
			_allStringSettings = new Dictionary<Tuple<string, string>, string>();

			Database.Connection.Table<Setting>().ToList().ForEach(setting =>
			{
				if (!String.IsNullOrWhiteSpace(setting.StringValue))
				{
					_allStringSettings[new Tuple<string, string>(setting.Category, setting.Type)] = setting.StringValue;
				}
				else
				{
					// A later row with the same category and type overwrites an earlier one.
					_allDoubleSettings[new Tuple<string, string>(setting.Category, setting.Type)] = setting.Value;
				}
			});
		}

		/// <summary>
		/// The enum overloads use the enum member names as the category and type strings.
		/// </summary>
		public static double GetSetting(SettingsCategories category, SettingsTypes type, double defaultValue) => GetSetting(category.ToString(), type.ToString(), defaultValue);

		public static string GetSetting(SettingsCategories category, SettingsTypes type, string @default) => GetSetting(category.ToString(), type.ToString(), @default);

		public static double GetSetting(string category, string type, double @default)
		{
			PreloadAllSettings();
			// Tuple compares its items by value, so a newly built tuple finds the stored entry.
			Tuple<string, string> key = new Tuple<string, string>(category, type);
			if (!_allDoubleSettings.ContainsKey(key))
				return @default;

			return _allDoubleSettings[key];
		}

		public static string GetSetting(string category, string type, string @default)
		{
			PreloadAllSettings();
			Tuple<string, string> key = new Tuple<string, string>(category, type);
			if (!_allStringSettings.ContainsKey(key))
				return @default;

			return _allStringSettings[key];
		}
	}
}
