/*
 * Describes an animal linked to a device, read from JSON: id, optional animal number, name, status
 * as a raw int, RegNr and MacAddress. A missing animalNr stays null.
 */
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class LinkedAnimalModel
    {
        [JsonProperty( "id" )]
        public long Id { get; set; }

        [JsonProperty( "animalNr" )]
        public int? AnimalNr { get; set; }

        [JsonProperty( "animalName" )]
        public string AnimalName { get; set; }

        [JsonProperty( "animalStatus" )]
        public int AnimalStatus { get; set; }

        [JsonProperty( "regNr" )]
        public string RegNr { get; set; }

        [JsonProperty( "macAddress" )]
        public string MacAddress { get; set; }
    }
}
