/*
 * A JSON payload with three totals and, for active, heat and rumination, a list of time-stamped
 * values; each property maps to the camelCase key in its JsonProperty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class ActivityV2PageModel
    {
        [JsonProperty("totalActive")]
        public int TotalActive { get; set; }
        [JsonProperty("totalHeat")]
        public int TotalHeat { get; set; }
        [JsonProperty("totalRuminating")]
        public int TotalRuminating { get; set; }
        [JsonProperty("active")]
        public List<DateTimeValue> Active { get; set; }
        [JsonProperty("heat")]
        public List<DateTimeValue> Heat { get; set; }
        [JsonProperty("rumination")]
        public List<DateTimeValue> Rumination { get; set; }
    }
}
