/*
 * JSON payloads for behaviour data: a total and a list of time-stamped entries, each splitting its
 * time into ruminating, eating, not-active, active and highly active shares. TotalPercentage sums
 * those shares and divides by 100.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class BehaviourPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("behaviour")]
        public List<BehaviourModel> Behaviour { get; set; }
    }

    [Localizable(false)]
    public class BehaviourModel
    {
        [JsonProperty("time")]
        public DateTime Time { get; set; }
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
    }

    public static class BehaviourModelExtensions
    {
        public static double TotalPercentage(this BehaviourModel model)
        {
            // For example, shares of 40, 20, 20, 15 and 5 sum to 100 and give 1.0.
            return (model.Ruminating + model.Eating + model.NotActive + model.Active + model.HighActive) / 100.0;
        }
    }
}
