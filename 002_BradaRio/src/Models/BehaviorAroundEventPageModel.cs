/*
 * Wraps the list of BehaviorAroundEventModel rows under behaviorsAroundEvent with a total count,
 * without page or pageSize fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class BehaviorAroundEventPageModel
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "behaviorsAroundEvent" )]
        public List<BehaviorAroundEventModel> BehaviorsAroundEvent { get; set; }
    }
}
