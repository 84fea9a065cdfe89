/*
 * Request body for a new command: the fields of FmcCommandModel without id, confirmation and
 * error, and with a non-nullable StartAt.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class FmcNewCommandModel
    {
        [JsonProperty( "macAddress" )]
        public string MacAddress { get; set; }

        [JsonProperty( "startAt" )]
        public DateTime StartAt { get; set; }

        [JsonProperty( "duration" )]
        public int Duration { get; set; }

        [JsonProperty( "reason" )]
        public string Reason { get; set; }
    }
}
