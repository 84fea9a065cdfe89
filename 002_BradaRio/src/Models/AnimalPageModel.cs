/*
 * Carries one page of AnimalModel items read from the animals field, plus the total, page and
 * pageSize values sent with it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class AnimalPageModel
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "page" )]
        public int Page { get; set; }

        [JsonProperty( "pageSize" )]
        public int PageSize { get; set; }

        [JsonProperty( "animals" )]
        public List<AnimalModel> Animals { get; set; }
    }
}
