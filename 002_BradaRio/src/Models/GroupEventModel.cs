/*
 * Holds a single group event read from JSON: its date and the event name as a plain string.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class GroupEventModel
    {
        [JsonProperty( "date" )]
        public DateTime Date { get; set; }

        [JsonProperty( "event" )]
        public string Event { get; set; }
    }
}
