/*
 * Reads one row of behavior figures for a given number of days after an event: ruminating, eating,
 * not active, active, high active and feed factor. All are doubles, keyed in JSON by camelCase
 * names except the all-lowercase feedfactor.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class BehaviorAroundEventModel
    {
        [JsonProperty( "daysAfterEvent" )]
        public int DaysAfterEvent { get; set; }

        [JsonProperty( "ruminating" )]
        public double Ruminating { get; set; }

        [JsonProperty( "eating" )]
        public double Eating { get; set; }

        [JsonProperty( "notActive" )]
        public double NotActive { get; set; }

        [JsonProperty( "active" )]
        public double Active { get; set; }

        [JsonProperty( "highActive" )]
        public double HighActive { get; set; }

        [JsonProperty( "feedfactor" )]
        public double Feedfactor { get; set; }
    }
}
