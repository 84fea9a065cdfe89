/*
 * Maps one action alert from JSON and stores it in the sqlite-net table actionAlerts, with
 * ReactiveObject as the base class. A related AnimalModel can be attached in memory, but [Ignore]
 * keeps it out of the table's columns.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using BradaRio.Enums;
using BradaRio.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ReactiveUI;
using SQLite;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table( "actionAlerts" )]
    public class ActionAlertModel : ReactiveObject
    {
        /// <summary>
        /// AlertId and AlertType together form the composite unique index ActionAlertId, ordered
        /// AlertId then AlertType, so two rows may share an AlertId only if their AlertType
        /// differs.
        /// </summary>
        [JsonProperty( "alertId" ), Unique( Name = "ActionAlertId", Order = 1 )]
        public long AlertId { get; set; }

        [JsonProperty( "alertType" )]
        [Unique( Name = "ActionAlertId", Order = 2 )]
        public string AlertType { get; set; }

        [JsonProperty( "action" )]
        public string Action { get; set; }

        [JsonProperty( "remark" )]
        public string Remark { get; set; }

        [JsonProperty( "dateCreated" )]
        public DateTime DateCreated { get; set; }

        [JsonProperty( "byUserCreatedId" )]
        public long ByUserCreatedId { get; set; }

        /// <summary>
        /// Nullable, so a missing or null snoozeEnd stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty( "snoozeEnd" )]
        public DateTime? SnoozeEnd { get; set; }

        [JsonProperty( "validAlert" )]
        public bool? ValidAlert { get; set; }

        /// <summary>
        /// Neither JSON reading nor the table fills this, so whatever loads the alert must attach
        /// the animal.
        /// </summary>
        [Ignore]
        public AnimalModel Animal { get; set; }
    }
}
