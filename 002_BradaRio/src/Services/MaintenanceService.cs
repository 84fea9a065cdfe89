/*
 * Detects server maintenance by requesting a page on the API website, where a success status means
 * maintenance is on. The ServersAreInMaintenance setter raises OnMaintenanceChanged only when the
 * value really changes. The service's own handler reacts to true by pushing MaintenancePage and
 * polling every five minutes, for up to four hours, until a check reports the servers up. Callers
 * can use ExceptionIndicatesMaintenance to decide whether a failed API call should trigger
 * CheckIfServersAreGoneIntoMaintenanceAsync.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BradaRio.Core.Interfaces;
using BradaRio.Demo;
using BradaRio.Services;
using BradaRio.Views;
using Refit;
using Splat;
using Xamarin.Forms;

namespace Services
{
    /// <summary>
    /// Message handler that lets the header provider add headers to each request before sending it,
    /// and accepts a server certificate only when there are no policy errors.
    /// </summary>
    internal class HttpClientHandlerIgnoringSsl : HttpClientHandler
    {
        private readonly HttpHeaderProvider _httpHeaderProvider;

        public HttpClientHandlerIgnoringSsl()
        {
            ServerCertificateCustomValidationCallback = HandleSslErrors;
        }

        public HttpClientHandlerIgnoringSsl(HttpHeaderProvider httpHeaderProvider)
        {
            _httpHeaderProvider = httpHeaderProvider;
            ServerCertificateCustomValidationCallback = HandleSslErrors;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            await _httpHeaderProvider.AddHeader(request);
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        private static bool HandleSslErrors(HttpRequestMessage message, System.Security.Cryptography.X509Certificates.X509Certificate2? cert, System.Security.Cryptography.X509Certificates.X509Chain? chain,
            System.Net.Security.SslPolicyErrors errors)
        {
            // Any policy error, such as a name mismatch or a broken chain, makes this return false
            // and rejects the connection.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
    }

    public class MaintenanceService : IEnableLogger
    {
        private readonly IApiBaseUrlService _apiBaseUrlService;
        private readonly HttpClient _client;

        private bool _isAlreadyChecking;
        private bool _serversAreInMaintenance;

        public string MaintenancePageUrl => _apiBaseUrlService.CurrentBaseWebsiteUrl + "/index.html";

        public bool ServersAreInMaintenance
        {
            get => _serversAreInMaintenance;
            set
            {
                // The event fires only on a real change, so repeated true results while polling
                // neither push the page again nor start a second polling loop.
                if (_serversAreInMaintenance != value)
                {
                    _serversAreInMaintenance = value;
                    OnMaintenanceChanged?.Invoke(this, _serversAreInMaintenance);
                }
            }
        }

        public MaintenanceService(IApiBaseUrlService apiBaseUrlService)
        {
            _apiBaseUrlService = apiBaseUrlService;
            OnMaintenanceChanged += MaintenanceService_OnMaintenanceChangedAsync;

            // The header provider gets functions that return empty strings, and only the custom
            // handler uses it.
            var httpHeaderProvider = new HttpHeaderProvider(() => Task.FromResult(string.Empty), () => "");
            _client = _apiBaseUrlService.IgnoreSsl ? new HttpClient(new HttpClientHandlerIgnoringSsl(httpHeaderProvider)) : new HttpClient();
        }

        public event EventHandler<bool> OnMaintenanceChanged;

        /// <summary>
        /// When the value turns true, the page push is queued on the UI thread and polling starts
        /// here. The handler returns to the setter at the first Task.Delay, so the
        /// CheckMaintenanceStateAsync call that set the flag reaches its finally block and clears
        /// _isAlreadyChecking before the first poll.
        /// </summary>
        private async void MaintenanceService_OnMaintenanceChangedAsync(object sender, bool serversArenInMaintenenance)
        {
            if (serversArenInMaintenenance)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if ((Application.Current.MainPage as MasterDetailHomePage) is not MasterDetailHomePage masterDetailHomePage) return;

                    await masterDetailHomePage.Detail.Navigation.PushAsync(new Views.MaintenancePage(), true).ConfigureAwait(true);
                });
                await CheckIfServersAreUpAgain();
            }
        }

        /// <summary>
        /// A leaf exception, one with no inner exception, counts when it is a TaskCanceledException
        /// or an ApiException with status 500 or higher. An AggregateException counts if any of its
        /// flattened inner exceptions does, and any other wrapper is judged only by its inner
        /// exception. For example, an HttpRequestException wrapping a TaskCanceledException returns
        /// true.
        /// </summary>
        public bool ExceptionIndicatesMaintenance(Exception e)
        {
            if (e.InnerException == null)
            {
                // For when the App is in Offline-Mode
                if (e is TaskCanceledException)
                {
                    return true;
                }

                // Return true if it has ApiException with StatusCode of 500 or greater
                if (e is ApiException apiException)
                {
                    return apiException.StatusCode >= System.Net.HttpStatusCode.InternalServerError;
                }

                return false;
            }

            if (e is AggregateException aggregateException)
            {
                foreach (var ex in aggregateException.Flatten().InnerExceptions)
                {
                    if (ExceptionIndicatesMaintenance(ex))
                        return true;
                }
                return false;
            }

            return ExceptionIndicatesMaintenance(e.InnerException);
        }

        public async Task CheckIfServersAreGoneIntoMaintenanceAsync()
        {
            // The check is skipped while already in maintenance, since the polling loop handles
            // that state, and skipped in demo mode.
            if (!ServersAreInMaintenance && !DemoState.DemoMode)
            {
                this.Log().Warn("Check if servers are gone into maintenance");
                await CheckMaintenanceStateAsync();
            }
        }

        public async Task CheckIfServersAreUpAgain()
        {
            if (ServersAreInMaintenance)
            {
                // Five minutes is 300000 ms; with the four-hour limit this allows about 48 checks,
                // each made after its delay.
                var delayInMinutes = 5;
                var delayTime = delayInMinutes * 60 * 1000; //  ms
                var endTime = DateTime.UtcNow.AddHours(4);

                this.Log().Warn($"Check if servers are up again, every {delayInMinutes} minutes, until {endTime} ");
                while (ServersAreInMaintenance && DateTime.UtcNow < endTime)
                {
                    await Task.Delay(delayTime);
                    await CheckMaintenanceStateAsync();
                }

                // The flag is cleared after the loop in either case, so after four hours
                // maintenance state ends even if the last check still reported it; the setter then
                // raises the event with false.
                ServersAreInMaintenance = false;
            }
        }

        public async Task CheckMaintenanceStateAsync()
        {
            // Prevent simultaneous execution of this method. Because we don't want to run this more than 1 time 
            if (_isAlreadyChecking)
                return;

            try
            {
                _isAlreadyChecking = true;
                // The request goes to CurrentBaseWebsiteUrl plus /index.html, and any success
                // status means the maintenance page is being served.
                var result = await _client.GetAsync(MaintenancePageUrl);
                if (result.IsSuccessStatusCode == true)
                {
                    this.Log().Warn("Servers are in maintenance");
                    ServersAreInMaintenance = true;
                }
                else
                {
                    this.Log().Warn("Servers are up");
                    ServersAreInMaintenance = false;
                }
            }
            catch (Exception e)
            {
                // Network and other failures count as not in maintenance, so an unreachable site
                // never switches the app into maintenance here.
                this.Log().Warn(e, "Exception");
                ServersAreInMaintenance = false;
            }
            finally
            {
                // Runs on every path, including exceptions, so later checks are not blocked.
                _isAlreadyChecking = false;
            }
        }
    }
}
