/*
 * Wraps GroupEventModel entries from groupEvents with a total count; unlike the alert pages it has
 * no paging fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class GroupEventsPageModel
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "groupEvents" )]
        public List<GroupEventModel> GroupEvents { get; set; }
    }
}
