/*
 * Maps a transition alert from JSON into the sqlite-net table transitionalerts. AnimalId is the
 * key, so the table holds at most one alert per animal. The display color and icon are fixed and
 * never stored.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace BradaRio.Models
{
    [Localizable( false )]
    [Table( "transitionalerts" )]
    public class TransitionAlertModel
    {
        [PrimaryKey]
        [JsonProperty( "animalId" )]
        public int AnimalId { get; set; }

        /// <summary>
        /// Not the table key; its JSON name is capitalized "Id", unlike the camelCase fields around
        /// it.
        /// </summary>
        [JsonProperty( "Id" )]
        public long Id { get; set; }

        [JsonProperty( "transitionAlertDays" )]
        public float? TransitionAlertDays { get; set; }

        [JsonProperty( "lastAlertDate" )]
        public DateTime? LastAlertDate { get; set; }

        [Ignore]
        public Color TransitionAlertColor => Color.FromRgb( 255, 0, 0 );

        [Ignore]
        public string TransitionImage => "Transition_alert_White.png";

    }
}
