/*
 * Holds the latest heat and health alert state for one animal, read from JSON and stored in the
 * SQLite table alerts keyed by animal id. The members marked Ignore are not columns. They derive
 * colours, image file names and display text from the two alert levels, the warning flags and the
 * heat values, so a view can bind to them directly. Animal is a link kept only in memory, and
 * nothing here sets it.
 */
using System;
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;
using Xamarin.Forms;
using BradaRio.Enums;
using BradaRio.Utilities;
using Color = Xamarin.Forms.Color;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table("alerts")]
    public class AlertModel
    {
        /// <summary>
        /// Being the primary key, the animal id allows at most one alert row per animal in the
        /// table.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("animalId")]
        public int AnimalId { get; set; }

        [JsonProperty("latestAlertDateTime")]
        public DateTime? AlertDateTime { get; set; }

        [JsonProperty("latestHeatAlertDateTime")]
        public DateTime? HeatAlertDateTime { get; set; }

        [JsonProperty("latestHeatAlertDuration")]
        public int? HeatAlertDuration { get; set; }

        [JsonProperty("latestHeatAlertValue")]
        public double? HeatAlertValue { get; set; }

        [JsonProperty("latestHeatAlertMaxValue")]
        public double? HeatAlertMaxValue { get; set; }

        [JsonProperty("heatLevel")]
        public AlertLevel HeatLevel { get; set; }

        [JsonProperty("latestHealthAlertDateTime")]
        public DateTime? HealthAlertDateTime { get; set; }

        [JsonProperty("latestHealthAlertDuration")]
        public int? HealthAlertDuration { get; set; }

        [JsonProperty("healthLevel")]
        public AlertLevel HealthLevel { get; set; }

        [JsonProperty("temperatureWarning")]
        public bool TemperatureWarning { get; set; }

        [JsonProperty("recentGroupChangeInHeatAlert")]
        public bool RecentGroupChangeInHeatAlert { get; set; }

        [JsonProperty("recentGroupChangeHealthAlert")]
        public bool RecentGroupChangeHealthAlert { get; set; }

        [JsonProperty("alertInterval")]
        public int? AlertInterval { get; set; }

        [JsonProperty("latestHealthAlertId")]
        public long? LatestHealthAlertId { get; set; }

        [JsonProperty("latestHeatAlertId")]
        public long? LatestHeatAlertId { get; set; }

        [JsonProperty("healthAlertV2")]
        public bool? HealthAlertV2 { get; set; }

        [Ignore]
        public AnimalModel Animal { get; set; }

        /// <summary>
        /// Formats both heat values with one decimal place, e.g. 2.5 and 4 give "2.5 / 4.0" under a
        /// dot-decimal culture; a null value formats as empty text, leaving " / 4.0".
        /// </summary>
        [Ignore]
        public string HeatCurrentByMaxValue => $"{HeatAlertValue:N1} / {HeatAlertMaxValue:N1}";

        [Ignore]
        public Color HeatAlertColor
        {
            get
            {
                // Only Upcoming, Suspect and InHeat get a fixed RGB colour; every other level,
                // health levels included, falls back to transparent.
                switch (HeatLevel)
                {
                    case AlertLevel.Upcoming:
                        return Color.FromRgb(204, 233, 255);
                    case AlertLevel.Suspect:
                        return Color.FromRgb(204, 255, 153);
                    case AlertLevel.InHeat:
                        return Color.FromRgb(0, 204, 0);
                    default:
                        return Color.Transparent;
                }
            }
        }

        [Ignore]
        public Color HealthAlertColor
        {
            get
            {
                // Suspect also appears in the heat switch but maps to a different colour here; any
                // level outside Ill, Suspect, VeryIll and NoMovement is transparent.
                switch (HealthLevel)
                {
                    case AlertLevel.Ill:
                        return Color.FromRgb(255, 102, 0);
                    case AlertLevel.Suspect:
                        return Color.FromRgb(255, 204, 0);
                    case AlertLevel.VeryIll:
                        return Color.FromRgb(255, 0, 0);
                    case AlertLevel.NoMovement:
                        return Color.FromRgb(0, 0, 0);
                    default:
                        return Color.Transparent;
                }
            }
        }

        [Ignore]
        public string HealthAlertStatusString => HealthLevel.GetDescription();

        /// <summary>
        /// Picks the up image when the current heat value equals the maximum and the down image
        /// otherwise; two nulls also compare equal and give the up image, while a single null gives
        /// the down image.
        /// </summary>
        [Ignore]
        public string HeatTrendImage => HeatAlertValue == HeatAlertMaxValue ? "Activity_up.png" : "Activity_down.png";

        [Ignore]
        public string HealthTrendImage
        {
            get
            {
                // NoMovement takes precedence, so the temperature warning is not consulted for it.
                if (HealthLevel == AlertLevel.NoMovement)
                    return "nomovement.png";
                if (TemperatureWarning)
                {
                    // Only VeryIll gets the white icon variants, in both the temperature and the
                    // health branch.
                    if (HealthLevel == AlertLevel.VeryIll)
                        return "Temp_white.png";
                    else
                        return "Temp_black.png";
                }
                else
                {
                    if (HealthLevel == AlertLevel.VeryIll)
                        return "health_white.png";
                    else
                        return "health_black.png";
                }
            }
        }

        [Ignore]
        public string GroupChangeImage
        {
            get
            {
                // The heat group-change flag counts only while the heat level is one of the three
                // active heat levels; if it does not apply, the health check below still runs.
                if (HeatLevel == AlertLevel.Suspect || HeatLevel == AlertLevel.Upcoming ||
                    HeatLevel == AlertLevel.InHeat)
                {
                    if (RecentGroupChangeInHeatAlert)
                        return "PenMove_white.png";
                }

                if (HealthLevel == AlertLevel.Suspect || HealthLevel == AlertLevel.Ill ||
                    HealthLevel == AlertLevel.VeryIll || HealthLevel == AlertLevel.NoMovement)
                {
                    if (RecentGroupChangeHealthAlert)
                        return "PenMove_white.png";
                }

                // Returns an empty string, not null, when neither alert has a flagged recent group
                // change.
                return "";
            }
        }
    }
}
