/*
 * Hands out the object through which the app talks to the backend, either an in-memory demo
 * implementation or a Refit HTTP client wrapped together with a shared Polly policy. The built
 * instance is cached in _currentService and reused until a base-URL or demo-mode change event
 * clears it, so the next GetInstance call rebuilds it. For the normal path, the factory waits for
 * the base URL service to finish initializing. It then builds an authenticated or SSL-ignoring
 * handler, an HttpClient and the Refit client, in that order.
 */
using BradaRio.Core.Interfaces;
using BradaRio.Demo;
using BradaRio.Utilities;
using Newtonsoft.Json;
using Polly;
using Polly.Wrap;
using Refit;
using Services;
using Splat;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    class BradaRioApiServiceFactory : IBradaRioApiServiceFactory, IEnableLogger
    {
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Built once in the constructor and handed to every proxy this factory creates, so
        /// circuit-breaker and bulkhead state survive rebuilds caused by URL or demo-mode changes.
        /// </summary>
        private readonly AsyncPolicyWrap _policy;

        /// <summary>
        /// Null until the first GetInstance call and after either change event; GetInstance treats
        /// null as a cache miss.
        /// </summary>
        private IIBradaRioService _currentService;

        private IApiBaseUrlService _baseUrlService;

        public BradaRioApiServiceFactory(IApiBaseUrlService baseUrlService, IAuthenticationService authenticationService)
        {
            _baseUrlService = baseUrlService;
            _authenticationService = authenticationService;

            // WrapAsync nests left to right: retry is outermost, then the circuit breaker, then
            // the bulkhead. A call that keeps failing is attempted up to four times, one second
            // apart.
            _policy = Policy.WrapAsync(
                // 3 retries 
                Policy.Handle<Exception>().WaitAndRetryAsync(3, retryCount => TimeSpan.FromSeconds(1),
                    (e, t) => { this.Log().Warn(e, "Request failed, trying again"); }),
                Policy.Handle<Exception>().CircuitBreakerAsync(
                    // failed 3 times in a row
                    exceptionsAllowedBeforeBreaking: 3,
                    // downtime
                    durationOfBreak: TimeSpan.FromSeconds(1),
                    // down
                    onBreak: async (e, t) =>
                    {
                        this.Log().Warn(e, "Too many errors, trying to slow down");
                        // Resolved from the service locator at break time, not injected, so it
                        // must be registered before the circuit first opens.
                        var mService = Locator.Current.GetService<MaintenanceService>();
                        if (mService.ExceptionIndicatesMaintenance(e))
                            await mService.CheckIfServersAreGoneIntoMaintenanceAsync();
                    },
                    // up
                    onReset: () => { this.Log().Warn("Trying to get up to speed again"); }),
                Policy.BulkheadAsync(maxParallelization: 3, maxQueuingActions: 999)
                );

            // Both handlers only clear the cache; the next GetInstance call rebuilds the client
            // with the new URL or mode.
            _baseUrlService.OnBaseApiUrlchanged += baseUrlService_OnBaseApiUrlchanged;
            DemoState.OnDemoModeChanged += OnDemoModeChanged;
        }

        private void baseUrlService_OnBaseApiUrlchanged(object sender, EventArgs e)
        {
            _currentService = null;
        }

        private void OnDemoModeChanged(object sender, EventArgs e)
        {
            _currentService = null;
        }

        public async Task<IIBradaRioService> GetInstance()
        {
            // The type checks also cover the null cache, since null matches neither type, and a
            // cached instance from the other mode falls through to a rebuild.
            if (DemoState.DemoMode && _currentService is BradaRioServiceDemo ||
                !DemoState.DemoMode && _currentService is BradaRioApiWithPolicyProxy)
                return _currentService;

            _currentService = DemoState.DemoMode ? await GetInstanceDemo() : await GetInstanceNormal();

            return _currentService;
        }

        private async Task<IIBradaRioService> GetInstanceDemo()
        {
            return new BradaRioServiceDemo();
        }

        private async Task<IIBradaRioService> GetInstanceNormal()
        {
            // The base URL and the IgnoreSsl flag are read only after this completes, so the
            // client never sees pre-initialization values.
            await _baseUrlService.WaitForInitialized;

            var headerProvider = new HttpHeaderProvider(_authenticationService.GetValidAccessToken, _authenticationService.GetCompanyIdentifier);
            // Both handlers get the same header provider, which pulls a valid access token and
            // company identifier through the authentication service.
            HttpMessageHandler httpMessageHandler = _baseUrlService.IgnoreSsl ? (HttpMessageHandler)new HttpClientHandlerIgnoringSsl(headerProvider) : new AuthenticatedHttpClientHandler(headerProvider);
            var httpClient = new HttpClient(httpMessageHandler)
            {
                BaseAddress = new Uri(_baseUrlService.CurrentBaseApiUrl),
                Timeout = TimeSpan.FromSeconds(30)
            };

            httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
            httpClient.DefaultRequestHeaders.ConnectionClose = false;

            // Newtonsoft is set to treat DateTimes as UTC when serializing and deserializing
            // request and response bodies.
            var service = RestService.For<IIBradaRioService>(httpClient, new RefitSettings
            {
                ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                })
            });

            return new BradaRioApiWithPolicyProxy(service, _policy);
        }
    }
}
