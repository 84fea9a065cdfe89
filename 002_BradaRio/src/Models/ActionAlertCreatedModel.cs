using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    /// <summary>
    /// One delete, snooze or reactivate action on an alert, as sent to the server.
    /// </summary>
    [Localizable(false)]
    public class ActionAlertCreatedModel
    {
        [JsonProperty("alertId")]
        public long AlertId { get; set; }

        [JsonProperty("alertType")]
        public string AlertType { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("remark")]
        public string Remark { get; set; }

        [JsonProperty("snoozeEnd")]
        public DateTime? SnoozeEnd { get; set; }

        [JsonProperty("validAlert")]
        public bool? ValidAlert { get; set; }
    }
}
