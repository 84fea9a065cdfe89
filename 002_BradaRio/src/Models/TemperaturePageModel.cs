/*
 * A JSON payload with animal and group temperature series as time-stamped values, each series with
 * its own total count.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class TemperaturePageModel
    {
        [JsonProperty("totalAnimalTemperatures")]
        public int TotalAnimalTemperatures { get; set; }
        [JsonProperty("totalGroupTemperatures")]
        public int TotalGroupTemperatures { get; set; }
        [JsonProperty("animalTemperatures")]
        public List<DateTimeValue> AnimalTemperatures { get; set; }
        [JsonProperty("groupTemperatures")]
        public List<DateTimeValue> GroupTemperatures { get; set; }
    }
}
