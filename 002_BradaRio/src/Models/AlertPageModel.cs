/*
 * A JSON payload for one page of alerts: the total count, the page number and size, an expiration
 * period, and the alerts on that page.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class AlertPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("page")]
        public int Page { get; set; }
        [JsonProperty("pageSize")]
        public int PageSize { get; set; }
        [JsonProperty("expirationPeriod")]
        public int ExpirationPeriod { get; set; }
        [JsonProperty("alerts")]
        public System.Collections.Generic.List<AlertModel> Alerts { get; set; }
    }
}
