/*
 * Contract for sign-in state, company selection and access tokens. IsLoadedTask is an awaitable
 * task, and IsLoggedIn, IsCompanySelected, CurrentCompany and CurrentUsername expose the current
 * state. Logging out, deselecting and selecting a company each have an event carrying
 * WaitUntilTasksEventArgs plus a completion event. Logging out and deselecting also have
 * cancellation events, and both methods take a force flag that defaults to false.
 * GetValidAccessToken returns a token string asynchronously, and CacheKeyAccessToken exposes the
 * key string for the token.
 */
using BradaRio.Models;
using BradaRio.Translations;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using AuthenticationResult = Microsoft.Identity.Client.AuthenticationResult;
using Uri = System.Uri;

namespace BradaRio.Services
{
    public interface IAuthenticationService
    {
        Task<bool> IsLoadedTask { get; }

        bool IsLoggedIn { get; }

        bool IsCompanySelected { get; }

        CompanyModel CurrentCompany { get; }

        string CurrentUsername { get; }

        event EventHandler<WaitUntilTasksEventArgs> OnLoggingOut;

        event EventHandler OnLoggingOutCancelled;

        event EventHandler OnLoggedOut;

        event EventHandler OnLoggedIn;

        event EventHandler<WaitUntilTasksEventArgs> OnDeselectingCompany;

        event EventHandler OnDeselectingCompanyCancelled;

        event EventHandler OnDeselectedCompany;

        event EventHandler<WaitUntilTasksEventArgs> OnSelectingCompany;

        event EventHandler OnSelectedCompany;

        Task Login();

        Task Logout(bool force = false);

        Task DeselectCompany(bool force = false);

        Task SelectCompany(CompanyModel company);

        Task<string> GetValidAccessToken();

        Task<bool> IsRegularUser();

        string GetCompanyIdentifier();

        string CacheKeyAccessToken { get; }
    }
}
