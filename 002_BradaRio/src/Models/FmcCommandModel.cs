/*
 * Describes an FMC command as returned in JSON: a target MacAddress, start time and duration, plus
 * confirmation, error and reason fields. CommandId, StartAt and ConfirmedAt are nullable, so
 * absent or null values stay null instead of defaulting to zero or DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class FmcCommandModel
    {
        [JsonProperty( "commandId" )]
        public int? CommandId { get; set; }

        [JsonProperty( "macAddress" )]
        public string MacAddress { get; set; }

        [JsonProperty( "startAt" )]
        public DateTime? StartAt { get; set; }

        [JsonProperty( "duration" )]
        public int Duration { get; set; }

        [JsonProperty( "confirmedAt" )]
        public DateTime? ConfirmedAt { get; set; }

        [JsonProperty( "error" )]
        public string Error { get; set; }

        [JsonProperty( "reason" )]
        public string Reason { get; set; }
    }
}
