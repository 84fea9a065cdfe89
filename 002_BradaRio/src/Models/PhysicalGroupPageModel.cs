/*
 * A JSON payload that lists physical groups under the groups key, with a total count under the
 * total key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using BradaRio.Models.Validation;
using BradaRio.Translations;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class PhysicalGroupPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("groups")]
        public List<PhysicalGroupModel> Groups { get; set; }
    }
}
