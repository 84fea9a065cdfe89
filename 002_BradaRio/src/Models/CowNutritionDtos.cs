/*
 * Carries a cow's nutrition time series and an optional group series from one JSON response. Each
 * CowNutritionDto has a timestamp with integer chewing and total values. Each GroupNutritionDto
 * adds the animal count and ChewingSD for the group at that timestamp.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class CowNutritionPageModel
    {
        [JsonProperty( "cowNutritions" )]
        public List<CowNutritionDto> CowNutritions { get; set; }

        /// <summary>
        /// Nullable, so a missing or null groupId stays null instead of becoming 0.
        /// </summary>
        [JsonProperty( "groupId" )]
        public long? GroupId { get; set; }

        [JsonProperty( "groupNutritions" )]
        public List<GroupNutritionDto> GroupNutritions { get; set; }
    }

    public class CowNutritionDto
    {
        [JsonProperty( "timestamp" )]
        public DateTime Timestamp { get; set; }

        [JsonProperty( "chewing" )]
        public int Chewing { get; set; }

        [JsonProperty( "total" )]
        public int Total { get; set; }
    }

    /// <summary>
    /// Group rows line up with the cow series only by Timestamp; nothing in these classes links the
    /// two lists.
    /// </summary>
    public class GroupNutritionDto
    {
        [JsonProperty( "timestamp" )]
        public DateTime Timestamp { get; set; }

        [JsonProperty( "animalCount" )]
        public int AnimalCount { get; set; }

        [JsonProperty( "chewing" )]
        public int Chewing { get; set; }

        [JsonProperty( "chewingSD" )]
        public int ChewingSD { get; set; }

        [JsonProperty( "total" )]
        public int Total { get; set; }
    }
}
