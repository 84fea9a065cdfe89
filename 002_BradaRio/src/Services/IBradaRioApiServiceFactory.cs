/*
 * Supplies an IIBradaRioService instance to callers asynchronously through its single GetInstance
 * method.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BradaRio.Utilities;
using Refit;
using Xamarin.Essentials;

namespace BradaRio.Services
{
    public interface IBradaRioApiServiceFactory
    {
        Task<IIBradaRioService> GetInstance();
    }
}
