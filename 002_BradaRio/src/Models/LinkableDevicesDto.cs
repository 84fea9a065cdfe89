/*
 * Holds one page of LinkableDeviceDto items with total, page and pageSize. The list is typed
 * IEnumerable, and Json.NET fills it with a concrete list when reading.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BradaRio.Models
{
    public class LinkableDevicesDto
    {
        [JsonProperty( "total" )]
        public int Total { get; set; }

        [JsonProperty( "page" )]
        public int Page { get; set; }

        [JsonProperty( "pageSize" )]
        public int PageSize { get; set; }

        [JsonProperty( "linkableDevices" )]
        public IEnumerable<LinkableDeviceDto> LinkableDevices { get; set; }
    }
}
