/*
 * Describes one cow event read from JSON and adds display-only properties: a color chosen from the
 * event name, and descriptions for the name and the optional result. [Ignore] keeps these computed
 * properties out of any sqlite-net table mapping.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Utilities;
using SQLite;
using Xamarin.Forms;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class CowEventModel
    {
        [JsonProperty( "date" )]
        public DateTime Date { get; set; }

        [JsonProperty( "name" )]
        public string Name { get; set; }

        [JsonProperty( "result" )]
        public CowEventResult? Result { get; set; }

        [JsonProperty( "remark" )]
        public string Remark { get; set; }

        [JsonProperty( "sireName" )]
        public string SireName { get; set; }

        [Ignore]
        public Color EventColor
        {
            // Only the exact, case-sensitive name "Calving" gets RGB 255,165,0; any other name,
            // null included, yields white.
            get
            {
                if ( Name == "Calving" )
                {
                    return Color.FromRgb( 255, 165, 00 );
                }
                else
                {
                    return Color.FromRgb( 255, 255, 255 );
                }
            }
        }

        [Ignore]
        public string NameDescription => Name.LookupDescriptionValue();

        [Ignore]
        public string ResultDescription
        {
            // Returns null for a missing result instead of describing a default value; otherwise
            // it unwraps the nullable enum and asks for its description.
            get
            {
                if ( Result == null )
                {
                    return null;
                }

                return ( (CowEventResult)Result ).GetDescription();
            }
        }
    }
}
