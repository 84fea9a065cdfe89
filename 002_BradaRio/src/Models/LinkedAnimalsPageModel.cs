/*
 * Carries one page of LinkedAnimalModel entries from linkedAnimals, together with the response's
 * total, page and pageSize fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BradaRio.Models
{
    public class LinkedAnimalsPageModel
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "page" )]
        public int Page { get; set; }

        [JsonProperty( "pageSize" )]
        public int PageSize { get; set; }

        [JsonProperty( "linkedAnimals" )]
        public List<LinkedAnimalModel> LinkedAnimals { get; set; }
    }
}
