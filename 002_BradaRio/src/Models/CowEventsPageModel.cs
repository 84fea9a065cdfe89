/*
 * Wraps the list of CowEventModel entries under cowEvents together with a total, with no paging
 * fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class CowEventsPageModel
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "cowEvents" )]
        public List<CowEventModel> CowEvents { get; set; }
    }
}
