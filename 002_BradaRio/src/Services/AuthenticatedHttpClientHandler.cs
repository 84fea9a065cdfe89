using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    /// <summary>
    /// Adds the access token and company headers to each request; certificates are checked as
    /// usual.
    /// </summary>
    internal class AuthenticatedHttpClientHandler : HttpClientHandler
    {
        private readonly HttpHeaderProvider _httpHeaderProvider;

        public AuthenticatedHttpClientHandler(HttpHeaderProvider httpHeaderProvider)
        {
            _httpHeaderProvider = httpHeaderProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await _httpHeaderProvider.AddHeader(request).ConfigureAwait(false);
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
