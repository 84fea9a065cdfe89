/*
 * Deserializes one page of GroupAlertModel items from the groupAlerts field, with the total, page
 * and pageSize values sent in the same response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class GroupAlertsPageModel
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "page" )]
        public int Page { get; set; }

        [JsonProperty( "pageSize" )]
        public int PageSize { get; set; }

        [JsonProperty( "groupAlerts" )]
        public List<GroupAlertModel> GroupAlerts { get; set; }
    }
}
