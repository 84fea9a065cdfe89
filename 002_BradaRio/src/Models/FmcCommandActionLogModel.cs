/*
 * Records one action taken on an FMC command, stored locally with sqlite-net and sent as JSON,
 * with local-only bookkeeping fields kept out of the JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class FmcCommandActionLogModel
    {
        /// <summary>
        /// Local auto-increment key, excluded from JSON so it is never written to a request body.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [JsonIgnore]
        public int Id { get; set; }

        [JsonProperty( "commandId" )]
        public int CommandId { get; set; }

        /// <summary>
        /// Serialized as the enum member name rather than its number.
        /// </summary>
        [JsonProperty( "action" )]
        [JsonConverter( typeof( StringEnumConverter ) )]
        public FmcCommandActions Action { get; set; }

        [JsonProperty( "timeStamp" )]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Synced and DoneLevel exist only in the local table; [JsonIgnore] keeps them out of the
        /// serialized JSON.
        /// </summary>
        [JsonIgnore]
        public bool Synced { get; set; }

        [JsonIgnore]
        public int DoneLevel { get; set; }
    }
}
