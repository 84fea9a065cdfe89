/*
 * Represents an animal group from the server, stored in the SQLite table groups. Its server name
 * is matched case-insensitively against eight fixed English names to detect biological groups and
 * to produce translated display names. GroupPageModel wraps a list of groups with a total.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;
using System.Diagnostics;
using ReactiveUI;
using BradaRio.Translations;

namespace BradaRio.Models
{
    [Localizable(false)]
    [DebuggerDisplay("Id = {Id}, ServerName = {ServerName}, Name = {Name}")]
    [Table("groups")]
    public class GroupModel : ReactiveObject
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string ServerName { get; set; }

        [Ignore]
        public bool IsBiologicalGroup
        {
            get
            {
                // The name is lower-cased first, so "Lactation 1" and "LACTATION 1" both match;
                // any name outside the eight listed is not biological.
                switch (ServerName.ToLower())
                {
                    case "dry":
                    case "young stock":
                    case "lactating cows":
                    case "lactation 1":
                    case "lactation 2":
                    case "lactation 3":
                    case "lactation 4":
                    case "lactation 5 or higher":
                        return true;
                }

                return false;
            }
        }

        [Ignore]
        public string Name
        {
            get
            {
                // Uses the same eight names as IsBiologicalGroup; e.g. "Lactation 3" formats
                // LactationX with 3, and the last case formats LactationXOrHigher with 5.
                switch (ServerName.ToLower())
                {
                    case "dry":
                        return Translations.Translations.Dry;
                    case "young stock":
                        return Translations.Translations.YoungStock;
                    case "lactating cows":
                        return Translations.Translations.LactatingCows;
                    case "lactation 1":
                        return string.Format(Translations.Translations.LactationX, 1);
                    case "lactation 2":
                        return string.Format(Translations.Translations.LactationX, 2);
                    case "lactation 3":
                        return string.Format(Translations.Translations.LactationX, 3);
                    case "lactation 4":
                        return string.Format(Translations.Translations.LactationX, 4);
                    case "lactation 5 or higher":
                        return string.Format(Translations.Translations.LactationXOrHigher, 5);
                }

                // Any other group name is shown exactly as the server sent it.
                return ServerName;
            }
        }

        /// <summary>
        /// Starts out selected; it has no Ignore attribute, so it is also a table column.
        /// </summary>
        public bool IsSelected { get; set; } = true;
    }

    [Localizable(false)]
    public class GroupPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("groups")]
        public List<GroupModel> Groups { get; set; }
    }
}
