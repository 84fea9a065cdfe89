/*
 * Reads the end-of-life status from JSON: two flags, store links for the preview app on Android
 * and Apple, and a message text. A flag the response omits stays false.
 */
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class EndOfLifeDto
    {
        [JsonProperty( "endOfLifeNearby" )]
        public bool EndOfLifeNearby { get; set; }

        [JsonProperty( "endOfLifeReached" )]
        public bool EndOfLifeReached { get; set; }

        [JsonProperty( "urlToBradaRioPreviewAppinAndroidStore" )]
        public string UrlToBradaRioPreviewAppinAndroidStore { get; set; }

        [JsonProperty( "urlToBradaRioPreviewAppinAppleStore" )]
        public string UrlToBradaRioPreviewAppinAppleStore { get; set; }

        [JsonProperty( "xamarinAppEndOfLifeMessage" )]
        public string XamarinAppEndOfLifeMessage { get; set; }
    }
}
