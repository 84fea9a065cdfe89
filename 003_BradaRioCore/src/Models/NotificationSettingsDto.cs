using Newtonsoft.Json;

namespace BradaRio.Core.Models
{
    /// <summary>
    /// JSON shape exchanged with the backend. The JsonProperty names form the wire contract, so
    /// rename only the C# members, never the property names.
    /// </summary>
    public class NotificationSettingsDto
    {
        [JsonProperty(PropertyName = "installationId")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "deviceToken")]
        public string DeviceToken { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public string Platform { get; set; }

        [JsonProperty(PropertyName = "timeWindowHourStart")]
        public string TimeWindowHourStart { get; set; }

        [JsonProperty(PropertyName = "timeWindowHourEnd")]
        public string TimeWindowHourEnd { get; set; }

        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion { get; set; }

        /// <summary>
        /// Nullable, and there is no initializer, so it stays null unless set.
        /// Constants.NotificationBehavior is not applied here.
        /// </summary>
        [JsonProperty(PropertyName = "notificationBehavior")]
        public int? NotificationBehavior { get; set; }

        /// <summary>
        /// Notification level for heat
        /// </summary>
        /// <remarks>must be set when creating portal notification receiver</remarks>
        [JsonProperty(PropertyName = "heatLevel")]
        public string HeatLevel { get; set; } = Constants.DefaultHeatLevel;

        /// <summary>
        /// Notification level for health
        /// </summary>
        /// <remarks>must be set when creating portal notification receiver</remarks>
        [JsonProperty(PropertyName = "healthLevel")]
        public string HealthLevel { get; set; } = Constants.DefaultHealthLevel;

        /// <summary>
        /// Notify on temperature difference
        /// </summary>
        /// <remarks>must be set when creating portal notification receiver</remarks>
        [JsonProperty(PropertyName = "temperature")]
        public bool? Temperature { get; set; } = true;

        /// <summary>
        /// Notify if hub goes on/offline
        /// </summary>
        /// <remarks>must be set when creating portal notification receiver</remarks>
        [JsonProperty(PropertyName = "system")]
        public bool? System { get; set; } = true;

        /// <summary>
        /// Sound to play
        /// </summary>
        /// <remarks>must be set when creating portal notification receiver</remarks>
        [JsonProperty(PropertyName = "sound")]
        public string Sound { get; set; } = Constants.DefaultCowSound;

        /// <summary>
        /// Groups to be notified for
        /// </summary>
        /// <remarks>must be set when creating portal notification receiver</remarks>
        [JsonProperty(PropertyName = "groups")]
        public int[] Groups { get; set; } = new int[0];

        /// <summary>
        /// Notify for health on groups
        /// </summary>
        /// <remarks>must be set when creating portal notification receiver</remarks>
        [JsonProperty(PropertyName = "groupAlertLevel")]
        public string GroupAlertLevel { get; set; } = Constants.DefaultGroupAlertsLevel;

        /// <summary>
        /// Notify time for transition alerts
        /// </summary>
        [JsonProperty(PropertyName = "transitionAlertNotificationHour")]
        public int? TransitionAlertNotificationHour { get; set; } = Constants.DefaultTransitionAlertsHourUtc;
    }
}
