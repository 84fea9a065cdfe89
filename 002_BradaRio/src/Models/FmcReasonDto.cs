/*
 * Pairs a reason text with its numeric id, read from the JSON id and reason fields.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class FmcReasonDto
    {
        [JsonProperty( "id" )]
        public long Id { get; set; }

        [JsonProperty( "reason" )]
        public string Reason { get; set; }
    }
}
