/*
 * Deserializes one page of action alerts, together with the total, page and pageSize values that
 * the JSON response sends alongside it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class ActionAlertsPageModel
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "page" )]
        public int Page { get; set; }

        [JsonProperty( "pageSize" )]
        public int PageSize { get; set; }

        [JsonProperty( "actionAlerts" )]
        public List<ActionAlertModel> ActionAlerts { get; set; }
    }
}
