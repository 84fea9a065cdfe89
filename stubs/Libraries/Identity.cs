// Stand-in for Microsoft.Identity.Client (MSAL, sign-in with Azure AD B2C), which cannot reach its
// sign-in service here: the interactive sign-in is a form on the device screen (Account, Password;
// Sign in or Cancel). Signing in issues an unsigned JWT-shaped token ("header.payload.") whose
// payload names the account in its "oid" and "name" claims, and keeps the account in the app's data
// folder, one file per client id, for silent sign-in after a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidHost.Device;

namespace Microsoft.Identity.Client
{
    public enum LogLevel { Error, Warning, Info, Verbose }

    public interface IAccount
    {
        string Username { get; }
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage) : base(errorMessage) => ErrorCode = errorCode;

        public string ErrorCode { get; }
    }

    public class MsalUiRequiredException : MsalException
    {
        public MsalUiRequiredException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(IAccount account)
        {
            Account = account;
            UniqueId = account.Username;
            AccessToken = Encode(new { alg = "none", typ = "JWT" }) + "." + Encode(new { oid = account.Username, name = account.Username }) + ".";
        }

        public string AccessToken { get; }
        public string UniqueId { get; }
        public IAccount Account { get; }

        static string Encode(object part) =>
            Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(part)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        Task RemoveAsync(IAccount account);
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
    }

    public class PublicClientApplicationBuilder
    {
        string _clientId;

        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder { _clientId = clientId };

        /// <summary>
        /// The log level, PII flag and platform-logging flag are ignored, so this stub logs
        /// nothing; MSAL writes its log at the given level.
        /// </summary>
        public PublicClientApplicationBuilder WithDebugLoggingCallback(LogLevel logLevel = LogLevel.Info, bool enablePiiLogging = false, bool withDefaultPlatformLoggingEnabled = false) => this;

        /// <summary>iOS only.</summary>
        public PublicClientApplicationBuilder WithIosKeychainSecurityGroup(string keychainSecurityGroup) => this;

        /// <summary>
        /// The authority and redirect URI are ignored here because sign-in goes through the device
        /// form; MSAL uses them to reach the sign-in service and to return from it.
        /// </summary>
        public PublicClientApplicationBuilder WithB2CAuthority(string authorityUri) => this;

        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;

        public IPublicClientApplication Build()
        {
            if (string.IsNullOrWhiteSpace(_clientId))
            {
                throw new MsalException("no_client_id", "No ClientId was specified.");
            }
            return new PublicClientApplication(_clientId);
        }
    }

    class Account : IAccount
    {
        public Account(string username) => Username = username;

        public string Username { get; }
    }

    class PublicClientApplication : IPublicClientApplication
    {
        readonly string _accountFile;

        public PublicClientApplication(string clientId)
        {
            var dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            _accountFile = Path.Combine(dataFolder, "msal", Uri.EscapeDataString(clientId));
        }

        internal IAccount KeptAccount => File.Exists(_accountFile) ? new Account(File.ReadAllText(_accountFile)) : null;

        internal void Keep(IAccount account)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_accountFile));
            File.WriteAllText(_accountFile, account.Username);
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            var account = KeptAccount;
            return Task.FromResult<IEnumerable<IAccount>>(account == null ? new IAccount[0] : new[] { account });
        }

        public Task RemoveAsync(IAccount account)
        {
            if (account != null && KeptAccount?.Username == account.Username)
            {
                File.Delete(_accountFile);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Scopes are ignored in this stub: the token is built anew from the kept account, whereas
        /// MSAL returns a cached or refreshed token for the requested scopes.
        /// </summary>
        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account) =>
            new AcquireTokenSilentParameterBuilder(this, account);

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes) =>
            new AcquireTokenInteractiveParameterBuilder(this);
    }

    public class AcquireTokenSilentParameterBuilder
    {
        readonly PublicClientApplication _client;
        readonly IAccount _account;

        internal AcquireTokenSilentParameterBuilder(PublicClientApplication client, IAccount account)
        {
            _client = client;
            _account = account;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            var kept = _client.KeptAccount;
            if (_account == null || kept?.Username != _account.Username)
            {
                throw new MsalUiRequiredException("user_null", "No account is signed in; an interactive sign-in is required.");
            }
            return Task.FromResult(new AuthenticationResult(kept));
        }
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        readonly PublicClientApplication _client;

        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication client) => _client = client;

        /// <summary>
        /// Both settings are ignored here, since the sign-in is always the device form; MSAL uses
        /// them to choose the web view and the window it opens from.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder WithUseEmbeddedWebView(bool useEmbeddedWebView) => this;

        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent) => this;

        /// <summary>Shows the sign-in form; completes when the user signs in, fails with
        /// "authentication_canceled" when the user cancels.</summary>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            var result = new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            ShowForm(result, null);
            return result.Task;
        }

        void ShowForm(TaskCompletionSource<AuthenticationResult> result, string message)
        {
            var form = new DeviceDialog { Title = "Sign in", Message = message };
            form.Fields.Add("Account");
            form.Fields.Add("Password");
            form.Buttons.Add("Sign in");
            form.Buttons.Add("Cancel");
            form.Answered = button =>
            {
                if (button != "Sign in")
                {
                    result.TrySetException(new MsalException("authentication_canceled", "User canceled authentication."));
                    return;
                }

                form.Values.TryGetValue("Account", out var name);
                form.Values.TryGetValue("Password", out var password);
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(password))
                {
                    ShowForm(result, "Please enter your account and password.");
                    return;
                }

                var account = new Account(name.Trim());
                _client.Keep(account);
                result.TrySetResult(new AuthenticationResult(account));
            };
            DeviceScreen.Show(form);
        }
    }

    public static class AuthenticationContinuationHelper
    {
        /// <summary>Hands an activity result to a sign-in waiting in a browser activity; the form here
        /// is not an activity, so no sign-in waits for one.</summary>
        public static void SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode, Intent data) { }
    }
}
