/*
 * Prepares outgoing HTTP requests by refreshing the authorization token and adding a company
 * identifier header. Both values come from delegates that are called per request.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BradaRio.Services
{
	public class HttpHeaderProvider
	{
		private readonly Func<Task<String>> _getToken;
		private readonly Func<String> _getCompanyIdentifier;

		public HttpHeaderProvider(Func<Task<String>> getToken, Func<String> getCompanyIdentifier)
		{
			if (getToken == null)
			{
				throw new ArgumentNullException(nameof(getToken));
			}
			_getToken = getToken;

			if (getCompanyIdentifier == null)
			{
				throw new ArgumentNullException(nameof(getCompanyIdentifier));
			}
			_getCompanyIdentifier = getCompanyIdentifier;
		}

		public async Task AddHeader(HttpRequestMessage request)
		{
			// Only a request that already has an Authorization header gets a token. Its scheme is
			// kept and its parameter is replaced with a freshly fetched token.
			var auth = request.Headers.Authorization;
			if (auth != null)
			{
				var newToken = await _getToken().ConfigureAwait(false);
				request.Headers.Authorization = new AuthenticationHeaderValue(auth.Scheme, newToken);
			}

			var identifier = _getCompanyIdentifier();
			// A null, empty or whitespace identifier adds no header.
			if (!String.IsNullOrWhiteSpace(identifier))
			{
				request.Headers.Add("X-COMPANY-IDENTIFIER", identifier);
			}
		}
	}
}
