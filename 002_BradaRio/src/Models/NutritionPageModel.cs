/*
 * A JSON payload for a group overview series: a total, the number of cows in the group, and
 * time-stamped entries. Each entry carries activity shares, a feed factor and a temperature.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class NutritionPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("numberOfCowsInGroup")]
        public int NumberOfCowsInGroup { get; set; }
        /// <summary>
        /// The C# name Overview differs from the JSON key groupOverviews, so renaming either side
        /// needs the attribute kept in step.
        /// </summary>
        [JsonProperty("groupOverviews")]
        public List<GroupOverview> Overview { get; set; }
    }

    [Localizable(false)]
    public class GroupOverview
    {
        [JsonProperty("time")]
        public DateTime Time { get; set; }
        //Activity
        [JsonProperty("ruminating")]
        public double Ruminating { get; set; }
        [JsonProperty("eating")]
        public double Eating { get; set; }
        [JsonProperty("notActive")]
        public double NotActive { get; set; }
        [JsonProperty("active")]
        public double Active { get; set; }
        [JsonProperty("highActive")]
        public double HighActive { get; set; }
        //Nutrition
        [JsonProperty("feedfactor")]
        public double FeedFactor { get; set; }
        //Health
        [JsonProperty("temperature")]
        public double Temperature { get; set; }
    }
}
