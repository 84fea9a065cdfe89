/*
 * Stores one setting per row in the SQLite table settings, identified by category and type, and
 * defines the server JSON shape: a page of categories, each holding a name, a total and its
 * settings.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Diagnostics;
using Newtonsoft.Json;
using System.ComponentModel;
using ReactiveUI;

namespace BradaRio.Models
{
    [DebuggerDisplay("{ToString()}")]
    [Localizable(false)]
    [Table("settings")]
    public class Setting
    {
        /// <summary>
        /// Category and Type form the two-column unique index ListingID, so the pair, not either
        /// alone, must be unique.
        /// </summary>
        [Unique(Name = "ListingID", Order = 1)]
        public string Category { get; set; }

        [Unique(Name = "ListingID", Order = 2)]
        public string Type { get; set; }
        public double Value { get; set; }

        public string StringValue { get; set; }

        public override string ToString()
        {
            // Shows StringValue when it is non-empty, otherwise the numeric Value.
            return
                $"Category: {Category}, Type: {Type}, Value: {(string.IsNullOrEmpty(StringValue) ? Value.ToString() : StringValue)}";
        }
    }

    [Localizable(false)]
    public class SettingModel
    {
        /// <summary>
        /// Carries no category of its own; the enclosing SettingsCategoryModel's Name holds it.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("stringValue")]
        public string StringValue { get; set; }
    }

    [Localizable(false)]
    public class SettingsCategoryModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("settings")]
        public List<SettingModel> Settings { get; set; }
    }

    [Localizable(false)]
    public class SettingsPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("categories")]
        public List<SettingsCategoryModel> Categories { get; set; }
    }
}
