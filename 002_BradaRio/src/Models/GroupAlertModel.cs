/*
 * Maps a group alert from JSON into the sqlite-net table groupAlerts, keyed by the server's id,
 * and derives display values from its two string fields. AlertType and Level are parsed into enums
 * on every read. The image name, background color and text color are then chosen from those enums.
 * None of the derived properties, nor the attached GroupModel, become table columns.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using ReactiveUI;
using SQLite;
using BradaRio.Utilities;
using BradaRio.Enums;
using BradaRio.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table( "groupAlerts" )]
    public class GroupAlertModel : ReactiveObject
    {
        /// <summary>
        /// The id from JSON doubles as the table's primary key, so a second row with the same id
        /// cannot be inserted.
        /// </summary>
        [PrimaryKey]
        [JsonProperty( "id" )]
        public long Id { get; set; }

        [JsonProperty( "groupId" )]
        public long GroupId { get; set; }

        [JsonProperty( "lastAlertDate" )]
        public DateTime LastAlertDate { get; set; }

        [JsonProperty( "animalCount" )]
        public int AnimalCount { get; set; }

        [JsonProperty( "chewingMinutes" )]
        public int ChewingMinutes { get; set; }

        [JsonProperty( "alertType" )]
        public string AlertType { get; set; }

        [JsonProperty( "level" )]
        public string Level { get; set; }

        [JsonProperty( "duration" )]
        public int Duration { get; set; }
        
        /// <summary>
        /// Neither deserialization nor the table fills this; whoever loads the alert must attach
        /// the group.
        /// </summary>
        [Ignore]
        public GroupModel Group { get; set; }

        [Ignore]
        public string GroupAlertsTypeLocalized => AlertTypeAsEnum.GetDescription();

        [Ignore]
        public GroupAlertsType AlertTypeAsEnum
        {
            // The parse ignores case, so "heatstress" and "HeatStress" both map to HeatStress; a
            // null, empty or unmatched string falls back to Unknown. Enum.TryParse also accepts
            // numeric strings, so "2" yields enum value 2.
            get
            {
                if ( !Enum.TryParse( AlertType, true, out GroupAlertsType alertType ) )
                {
                    return GroupAlertsType.Unknown;
                }

                return alertType;
            }
        }

        [Ignore]
        public GroupAlertsLevel LevelAsEnum
        {
            // Uses the same parse rule as AlertTypeAsEnum, so any unparsable level becomes
            // GroupAlertsLevel.Unknown.
            get
            {
                if ( !Enum.TryParse( Level, true, out GroupAlertsLevel level ) )
                {
                    return GroupAlertsLevel.Unknown;
                }

                return level;
            }
        }

        [Ignore]
        public string Image
        {
            // Each known alert type has a black and a white icon: black only at Suspicious level,
            // white at every other level, Unknown included. IncreasedActivity and GroupStress_v2
            // share the group stress icons, and any other type gets an empty string. Example:
            // AlertType "ZeroEvent" with Level "suspicious" gives Low_feed_intake_black.png.
            get
            {
                switch ( AlertTypeAsEnum )
                {
                    case GroupAlertsType.HeatStress:

                        if ( LevelAsEnum == GroupAlertsLevel.Suspicious )
                        {
                            return "Heat_stress_black.png";
                        }
                        
                        return "Heat_stress_white.png";

                    case GroupAlertsType.IncreasedActivity:
                    case GroupAlertsType.GroupStress_v2:

                        if ( LevelAsEnum == GroupAlertsLevel.Suspicious )
                        {
                            return "Group_stress_black.png";
                        }

                        return "Group_stress_white.png";

                    case GroupAlertsType.IncreasedInactivity:

                        if ( LevelAsEnum == GroupAlertsLevel.Suspicious )
                        {
                            return "health_black.png";
                        }
                        
                        return "health_white.png";

                    case GroupAlertsType.ZeroEvent:

                        if ( LevelAsEnum == GroupAlertsLevel.Suspicious )
                        {
                            return "Low_feed_intake_black.png";
                        }

                        return "Low_feed_intake_white.png";

                    default:
                        return "";
                }
            }
        }

        [Ignore]
        public Color BackGroundColor
        {
            // Unknown level is gray and Suspicious is RGB 255,204,0; every other parsed level
            // falls to the red default, as would any level added to the enum later.
            get
            {
                switch ( LevelAsEnum )
                {
                    case GroupAlertsLevel.Unknown:
                    return Color.Gray;

                    case GroupAlertsLevel.Suspicious:
                    return Color.FromRgb( 255, 204, 0 );

                    default:
                    return Color.Red;
                }
            }
        }

        [Ignore]
        public Color TextColor
        {
            // Black only for Suspicious, which pairs with the black icon variant that Image picks
            // for the same level; white for every other level.
            get
            {
                if ( LevelAsEnum == GroupAlertsLevel.Suspicious )
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }
    }
}
