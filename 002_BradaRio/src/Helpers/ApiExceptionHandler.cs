/*
 * Reacts to a failed API call according to the kind of exception. Demo-mode exceptions show their
 * own message as a warning toast, and a 401 sends the user to the login page. Everything else,
 * including an ApiException with another status code, is logged and shown as a no-internet
 * warning.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using BradaRio.Models.Validation;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;
using Refit;
using Splat;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace BradaRio.Helpers
{
    public class ApiExceptionHandler : IEnableLogger
    {
        public static void HandleException(Exception exception)
        {
            if (exception is DemoModeException)
            {
                ToastUtilities.ShowWarning(UserDialogs.Instance, exception.Message);
            }
            else if (exception is ApiException apiException && apiException.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // DefaultIfEmpty makes an empty stack yield null, which is not a LoginPage, so
                    // a login page is still shown. Checking the top page stops a repeated 401 from
                    // replacing a login page that is already showing.
                    var last = Application.Current.MainPage
                        .Navigation
                        .NavigationStack
                        .DefaultIfEmpty()
                        .Last();

                    if (!(last is LoginPage))
                    {
                        var loginPage = new LoginPage();

                        Application.Current.MainPage = new NavigationPage(loginPage);
                    }
                });
            }
            else
            {
                LogHost.Default.Warn(exception, "Exception handled by ApiExceptionHandle");
                ToastUtilities.ShowNoInternetWarning(UserDialogs.Instance);
            }
        }
    }
}
