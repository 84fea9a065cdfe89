/*
 * Manages sign-in state for an Azure AD B2C tenant through MSAL, and keeps the username and the
 * selected company in Akavache's secure cache so they survive restarts. The constructor subscribes
 * to base-URL changes and starts a background reload of the cached values, whose completion is
 * signalled through IsLoadedTask. Login removes the MSAL accounts and runs an interactive sign-in
 * that sets CurrentUsername. Logout first deselects the company, then gives OnLoggingOut handlers
 * a chance to finish before it clears the cached username, the LocalMachine cache and the MSAL
 * accounts. The MSAL client is built lazily from the current client ID and is dropped whenever the
 * base URL changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using BradaRio;
using BradaRio.Models;
using BradaRio.Core.Interfaces;
using BradaRio.Demo;
using BradaRio.Exceptions;
using Microsoft.Identity.Client;
using Splat;
using BradaRio.Services.ADB2CAuthorization;

namespace BradaRio.Services
{
    public class AuthenticationService : IAuthenticationService, IEnableLogger
    {
        readonly IApiBaseUrlService _baseUrlService;
        const string CacheKeyUsername = "Username";
        const string CacheKeySelectedCompany = "SelectedCompany";

        public static object UIParent { get; set; } = null;

        /// <summary>
        /// Null until first use through AuthenticationClient, and reset to null when the base URL
        /// changes so that the next use rebuilds it.
        /// </summary>
        IPublicClientApplication _authenticationClient = null;
        /// <summary>
        /// Holds the single scope built by SetScopes, which InitAuthenticationClient runs just
        /// before it creates the client.
        /// </summary>
        List<string> _scopes;

        public string CacheKeyAccessToken { get { return "AccessToken"; } }
        /// <summary>
        /// Completed once by ReloadCredentials. Callers await IsLoadedTask before they trust
        /// IsLoggedIn or CurrentCompany after startup.
        /// </summary>
        readonly TaskCompletionSource<bool> _isLoadedTcs = new TaskCompletionSource<bool>();

        public AuthenticationService(IApiBaseUrlService baseUrlService)
        {
            _baseUrlService = baseUrlService;
            _baseUrlService.OnBaseApiUrlchanged += baseUrlService_OnBaseApiUrlchanged;

            /* Reloads preserved credentials from last run */
            ReloadCredentials();
        }

        private async void baseUrlService_OnBaseApiUrlchanged(object sender, EventArgs e)
        {
            // Dropping the client first means the forced logout below, and every later call,
            // builds a client for the new environment's client ID. A forced logout skips the
            // OnLoggingOut and OnDeselectingCompany handlers.
            InvalidateAuthenticationClient();

            /* When url is changed, we want to clear the credentials to avoid tokens from other environments */
            await Logout(true).ConfigureAwait(false);
        }


        /// <summary>
        /// If InitAuthenticationClient fails, it only logs the error, so this getter can return
        /// null and will try to build the client again on the next access. This is why
        /// InvalidateAccessToken and GetValidAccessToken check for null.
        /// </summary>
        private IPublicClientApplication AuthenticationClient
        {
            get
            {
                if (_authenticationClient == null)
                {
                    InitAuthenticationClient(_baseUrlService.CurrentAADB2CclientId);
                }
                return _authenticationClient;
            }
        }

        private string _domainName => _baseUrlService.ADB2C_Dev ? Constants.domainNameDev : Constants.domainNameProd;
        private string _hostName => _baseUrlService.ADB2C_Dev ? Constants.hostNameDev : Constants.hostNameProd;

        private string _authoritySignin => "https://" + _hostName + "/tfp/" + _domainName + "/" + Constants.policySignin;

        public Task<bool> IsLoadedTask => _isLoadedTcs.Task;
        /// <summary>
        /// A whitespace-only or empty username counts as logged out. Login, Logout and
        /// ReloadCredentials all use the empty string for that state.
        /// </summary>
        public bool IsLoggedIn => !string.IsNullOrWhiteSpace(CurrentUsername);
        public bool IsCompanySelected => CurrentCompany != null;

        public CompanyModel CurrentCompany { get; private set; }
        public string CurrentUsername { get; private set; }

        public event EventHandler<WaitUntilTasksEventArgs> OnLoggingOut;
        public event EventHandler OnLoggingOutCancelled;
        public event EventHandler OnLoggedOut;
        public event EventHandler OnLoggedIn;

        public event EventHandler<WaitUntilTasksEventArgs> OnDeselectingCompany;
        public event EventHandler OnDeselectingCompanyCancelled;
        public event EventHandler OnDeselectedCompany;

        public event EventHandler<WaitUntilTasksEventArgs> OnSelectingCompany;
        public event EventHandler OnSelectedCompany;
        

        public async Task Login()
        {
            this.Log().Debug("Logging in user");
            // MSAL accounts and the username are cleared before the attempt, so a failed or
            // cancelled sign-in leaves the user logged out.
            await InvalidateAccessToken().ConfigureAwait(false);
            CurrentUsername = string.Empty;

            try
            {
                await AcquireTokenInteractive().ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                // The cached username is removed as well, so that ReloadCredentials cannot restore
                // the previous user on the next run.
                await BlobCache.Secure.InvalidateObject<string>(CacheKeyUsername);

                throw new Exception("Could not log in", ex);
            }

            // AcquireTokenInteractive returns null without throwing when the user cancels, which
            // leaves CurrentUsername empty, so no OnLoggedIn is raised.
            if(IsLoggedIn)
            {
                this.Log().Debug("Logged in, emitting OnLoggedIn event");
                OnLoggedIn?.Invoke(this, EventArgs.Empty);

                var analyticsService = Locator.Current.GetService<IAnalyticsService>();
                analyticsService.SetUserId();
            }
        }

        public async Task Logout(bool force = false)
        {
            this.Log().Debug($"Logging out {(force ? "forced" : "")}, first deselecting company");
            // When no company is selected, this returns at once. A forced call also skips the
            // deselecting handlers.
            await DeselectCompany(force).ConfigureAwait(false);

            if (!force)
            {
                var waitArgs = new WaitUntilTasksEventArgs();
                OnLoggingOut?.Invoke(this, waitArgs);

                try
                {
                    await waitArgs.WhenAsync().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    // The throw leaves the loop on its first pass, so only the first inner
                    // exception is wrapped and the cancelled event fires once. The cached username
                    // and the caches stay untouched.
                    foreach (var ex in ae.Flatten().InnerExceptions)
                    {
                        OnLoggingOutCancelled?.Invoke(this, EventArgs.Empty);
                        throw new Exception("Logout cancelled because an OnLoggingOut handler threw an exception", ex);
                    }
                }
            }

            // OnLoggedOut is raised after the username is cleared but before the LocalMachine
            // cache and the MSAL accounts are wiped.
            await BlobCache.Secure.InvalidateObject<string>(CacheKeyUsername);
            CurrentUsername = string.Empty;
            OnLoggedOut?.Invoke(this, EventArgs.Empty);

            await BlobCache.LocalMachine.InvalidateAll();
            await InvalidateAccessToken().ConfigureAwait(false);
        }

        public async Task SelectCompany(CompanyModel company)
        {
            // Does nothing when no user is logged in. The company is set and saved before the
            // handlers run, so if a handler throws, the exception propagates and the company stays
            // selected.
            if (IsLoggedIn)
            {
                CurrentCompany = company;
                await BlobCache.Secure.InsertObject(CacheKeySelectedCompany, company);

                var waitArgs = new WaitUntilTasksEventArgs();
                OnSelectingCompany?.Invoke(this, waitArgs);
                await waitArgs.WhenAsync().ConfigureAwait(false);

                OnSelectedCompany?.Invoke(this, EventArgs.Empty);
            }
        }

        public async Task DeselectCompany(bool force = false)
        {
            // Returning early keeps the cancel and notification events from firing when there is
            // nothing to deselect.
            if (!IsCompanySelected)
            {
                this.Log().Warn("Deselecting company, but none is selected");
                return;
            }
            this.Log().Debug($"Deselecting company {(force ? "forced" : "")}");

            if (!force)
            {
                this.Log().Debug("Emitting OnDeselectingCompany event");
                var waitArgs = new WaitUntilTasksEventArgs();
                OnDeselectingCompany?.Invoke(this, waitArgs);
            
                try
                {
                    this.Log().Debug("Waiting for all handlers to complete");
                    await waitArgs.WhenAsync().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    foreach (var ex in ae.Flatten().InnerExceptions)
                    {
                        OnDeselectingCompanyCancelled?.Invoke(this, EventArgs.Empty);
                        throw new Exception("Logout cancelled because an OnLoggingOut handler threw an exception", ex);
                    }
                }
            }

            this.Log().Debug("Unsetting company");
            CurrentCompany = null;
            await BlobCache.Secure.InvalidateObject<CompanyModel>(CacheKeySelectedCompany);

            this.Log().Debug("Emitting OnDeselectedCompany event");
            OnDeselectedCompany?.Invoke(this, EventArgs.Empty);

            // Removes every entry in the LocalMachine cache, not only the company-related ones.
            await BlobCache.LocalMachine.InvalidateAll();
        }

        private async Task InvalidateAccessToken()
        {
            if(AuthenticationClient == null)
            {
                return;
            }

            var accounts = await AuthenticationClient.GetAccountsAsync();
            // Accounts are fetched again after each removal, and the loop ends only when MSAL
            // reports none left.
            while (accounts.Any())
            {
                await AuthenticationClient.RemoveAsync(accounts.First());
                accounts = await AuthenticationClient.GetAccountsAsync();
            }
        }

        public string GetCompanyIdentifier()
        {
            return CurrentCompany?.Identifier;
        }

        public async Task<string> GetValidAccessToken()
        {
            // Demo mode bypasses MSAL entirely and also sets the username, which makes IsLoggedIn
            // true.
            if (DemoState.DemoMode)
            {
                CurrentUsername = DemoState.Username;
                return DemoState.Token;
            }

            try
            {
                if (AuthenticationClient == null)
                {
                    return null;
                }

                /* Do MSAL login silently, using cached tokens. */
                var accounts = await AuthenticationClient.GetAccountsAsync();
                // Uses the first cached account, or null when there is none. In that case MSAL
                // normally throws MsalUiRequiredException, which is handled below.
                var result = await AuthenticationClient.AcquireTokenSilent(_scopes, accounts.FirstOrDefault()).ExecuteAsync();

                return result?.AccessToken;
            }
            catch (MsalUiRequiredException mex)
            {
                /* No cached tokens are available */
                this.Log().Info(mex, "MsalUiRequiredException during GetValidAccessToken-Silently: Not able to get it from cache, go to login");
                
                try
                {
                    // Falls back to a token model stored under the AccessToken key. Akavache
                    // throws KeyNotFoundException when the key is missing.
                    var accessToken = await BlobCache.Secure.GetObject<AccessTokenModel>(this.CacheKeyAccessToken);
                    return accessToken.AccessToken;
                }
                catch (KeyNotFoundException) // This exception is expected and swallowed by design.
                {}

                /* Clear credentials as they are outdated or invalid and log out */
                if (IsLoggedIn)
                {
                    await Logout(true).ConfigureAwait(false);
                }

                return null;
            }
            catch (Exception ex)
            {
                this.Log().Debug(ex, "Exception during GetValidAccessToken Silently");
                throw;
            }
        }

        private async Task<string> AcquireTokenInteractive()
        {
            if (DemoState.DemoMode)
            {
                CurrentUsername = DemoState.Username;
                return DemoState.Token;
            }

            this.Log().Debug("GetValidAccessToken-Interactive started");

            try
            {
                AuthenticationResult authResult = null;
                // Uses an embedded web view. UIParent has to be set beforehand on platforms that
                // need a parent activity or window.
                authResult = await AuthenticationClient.AcquireTokenInteractive(_scopes)
                    .WithUseEmbeddedWebView(true)
                    .WithParentActivityOrWindow(UIParent)
                    .ExecuteAsync();

                if (authResult?.AccessToken == null)
                {
                    await Logout(false).ConfigureAwait(false);
                    this.Log().Debug("There is NO Access Token. This Could occur if AADB2C-configuration isn't correct yet (no scope added to 'Expose an API')");
                    // This exception is raised inside the try, so the catch below wraps it in a
                    // second InvalidCredentialsException.
                    throw new InvalidCredentialsException();
                }

                // The account's UniqueId serves as the username. It is persisted so that
                // ReloadCredentials can restore it.
                CurrentUsername = authResult?.UniqueId;
                await BlobCache.Secure.InsertObject<string>(CacheKeyUsername, CurrentUsername);

                return authResult?.AccessToken;
            }
            catch (Exception ex)
            {
                // A user cancel is not rethrown. It triggers a non-forced logout and falls through
                // to return null.
                if(ex is MsalException mex && mex.ErrorCode == "authentication_canceled")
                {
                    await Logout(false).ConfigureAwait(false);
                }
                else
                {
                    this.Log().Debug(ex, "Exception during GetValidAccessToken-Interactive");
                    throw new InvalidCredentialsException(ex);
                }
            }

            return null;
        }

        private void ReloadCredentials()
        {
            // Runs on the thread pool, so the constructor returns before these values are loaded.
            Task.Run(async () =>
            {
                try
                {
                    // If the lookup or the analytics call throws, the username is reset to empty.
                    CurrentUsername = await BlobCache.Secure.GetObject<string>(CacheKeyUsername);
                    Locator.Current.GetService<IAnalyticsService>().SetUserId();
                }
                catch
                { CurrentUsername = ""; }

                try
                {
                    // A saved company is restored only for a restored user.
                    if(IsLoggedIn)
                    {
                        CurrentCompany = await BlobCache.Secure.GetObject<CompanyModel>(CacheKeySelectedCompany);
                    }
                }
                catch
                { CurrentCompany = null; }

                // Both steps catch every exception, so this line is always reached and
                // IsLoadedTask always completes with true.
                _isLoadedTcs.SetResult(true);
                this.Log().Debug("AuthenticationService loaded");
            });
        }

        public async Task<bool> IsRegularUser()
        {
            // The flag defaults to false. It becomes true on the first call made while a non-demo
            // user is logged in, and once stored it is returned unchanged.
            var isRegularUser = await BlobCache.UserAccount.GetOrCreateObject("IsRegularUser", () => false);
            if (isRegularUser || !IsLoggedIn || CurrentUsername == DemoState.Username)
            {
                return isRegularUser;
            }

            isRegularUser = true;
            await BlobCache.UserAccount.InsertObject("IsRegularUser", isRegularUser);

            return isRegularUser;
        }

        private void InvalidateAuthenticationClient()
        {
            _authenticationClient = null;
        }

        public void InitAuthenticationClient(string clientId)
        {
            try
            {
                // Scopes are set before the build, so they stay in place even if the build throws.
                // On failure the field keeps its previous value, which is null when this is called
                // from the lazy getter.
                SetScopes(clientId);
                this._authenticationClient = PublicClientApplicationBuilder
                    .Create(clientId)
                    .WithDebugLoggingCallback(Microsoft.Identity.Client.LogLevel.Info, false, true)
                    .WithIosKeychainSecurityGroup(Constants.IosKeychainSecurityGroups)
                    .WithB2CAuthority(_authoritySignin)
                    .WithRedirectUri(Constants.RedirectUri)
                    .Build();
            }
            catch (Exception ex)
            {
                this.Log().Debug(ex, "Exception in CreateAuthenticationClient");
            }
        }

        private void SetScopes(string clientId)
        {
            var scope = $"https://{_domainName}/{clientId}/default";
            _scopes = new List<string> { scope };
        }
    }
}
