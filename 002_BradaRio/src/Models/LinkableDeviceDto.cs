/*
 * Describes a device that can be linked, by id and MacAddress, with two optional flags also
 * exposed as plain booleans.
 */
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class LinkableDeviceDto
    {
        [JsonProperty( "id" )]
        public long Id { get; set; }

        [JsonProperty( "macAddress" )]
        public string MacAddress { get; set; }

        [JsonProperty( "needsWarning" )]
        public bool? NeedsWarning { get; set; }
        /// <summary>
        /// Treats a missing or null needsWarning as false, so callers always get a bool;
        /// HasFailureValue does the same for hasFailure.
        /// </summary>
        public bool NeedsWarningValue => NeedsWarning ?? false;

        [JsonProperty( "hasFailure" )]
        public bool? HasFailure { get; set; }
        public bool HasFailureValue => HasFailure ?? false;
    }
}
