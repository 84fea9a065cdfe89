/*
 * Checks that ApiBaseUrlService, when the key-value store holds an ApiUrlAlias naming no known
 * server, picks the first entry of AvailableApiUrls for both the API URL and the client id.
 */
using System.Threading.Tasks;
using BradaRio.Infrastructure.Shared;
using Xunit;

namespace BradaRio.Tests
{
    [Collection("Database")]
    public class ApiBaseUrlServiceTests
    {
        [Fact]
        public async Task UnknownSavedAliasFallsBackToTheFirstServer()
        {
            var store = new AkavacheKeyValueStoreService();
            await store.InsertAsync("ApiUrlAlias", "RetiredServer");
            try
            {
                var service = new ApiBaseUrlService(store);
                await service.WaitForInitialized;

                Assert.Equal(ApiBaseUrlService.AvailableApiUrls[0].ApiUrl, service.CurrentBaseApiUrl);
                Assert.Equal(ApiBaseUrlService.AvailableApiUrls[0].AADB2CclientId, service.CurrentAADB2CclientId);
            }
            finally
            {
                // Runs even when an assertion fails, so the saved alias is removed for later
                // tests.
                await store.ClearAsync("ApiUrlAlias");
            }
        }
    }
}
