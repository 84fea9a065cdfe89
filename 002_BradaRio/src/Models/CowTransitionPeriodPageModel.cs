/*
 * Holds a single transition-period point, not a list: the day offset after an event plus the cow's
 * and the group's chewing values and ChewingSD. Each of these values is nullable, so absent values
 * stay null.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class CowTransitionPeriodPageModel
    {
        [JsonProperty( "timestamp" )]
        public DateTime? Timestamp { get; set; }

        [JsonProperty( "daysAfterEvent" )]
        public int DaysAfterEvent { get; set; }

        [JsonProperty( "chewingCow" )]
        public double? ChewingCow { get; set; }

        [JsonProperty( "chewingGroup" )]
        public double? ChewingGroup { get; set; }

        [JsonProperty( "chewingSD" )]
        public double? ChewingSD { get; set; }
    }
}
