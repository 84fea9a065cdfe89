/*
 * Backs a contact page with three commands that open a sales web page, dial a sales phone number,
 * or compose an email to a sales address. Each of these values comes from Translations. The
 * constructor wires each command to a helper, and every helper catches its exceptions and logs a
 * warning through Splat. As a result, a missing browser, dialer or mail feature never reaches the
 * command's error stream. Which web page opens depends on the current language name.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Essentials;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    public class DemoContactUsPageViewModel : ReactiveObject
    {
        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Icon { get; set; }

        public ReactiveCommand<Unit, Unit> OpenWebsiteCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> OpenTelephoneCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> OpenEmailCommand { get; private set; }

        public DemoContactUsPageViewModel()
        {
            Title = Translations.Translations.ContactUs;
            Icon = "Info.png";

            OpenWebsiteCommand = ReactiveCommand.CreateFromTask(async _ => await OpenBrowser());

            // Uses the synchronous Create because dialing is a plain void call with nothing to
            // await.
            OpenTelephoneCommand = ReactiveCommand.Create(() => CallTelephoneNumber());

            OpenEmailCommand = ReactiveCommand.CreateFromTask(async _ => await SendEmail());
        }

        /// <summary>
        /// Unlike the other helpers this one is public, so it can also be called directly without
        /// the command.
        /// </summary>
        public async Task OpenBrowser()
        {
            try
            {
                string salesUrlDep;

                // Matches exact language display names: "Nederlands" picks the first link and
                // "Deutsch" the second. Any other value, including null, falls to the default
                // link.
                switch (Translations.Translations.ThisLanguage)
                {
                    case "Nederlands":
                        salesUrlDep = "https://bit.ly/3z6s4fK";
                        break;
                    case "Deutsch":
                        salesUrlDep = "https://bit.ly/4cUNIRQ";
                        break;
                    default:
                        salesUrlDep = "https://bit.ly/4gaUVjA";
                        break;
                }
                
                await Browser.OpenAsync(salesUrlDep);
            }
            catch (Exception e)
            {
                this.Log().Warn(e, "An unexpected error occured. No browser may be installed on the device");
            }
        }

        private async Task SendEmail()
        {
            try
            {
                // Passes an empty subject and body, so only the recipient is filled in.
                await Email.ComposeAsync("", "", new string[] { Translations.Translations.SalesEmailAddress});
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                this.Log().Warn(fbsEx, "Email is not supported on this device");
            }
            catch (Exception ex)
            {
                this.Log().Warn(ex, "Other error has occurred");
            }
        }

        private void CallTelephoneNumber()
        {
            try
            {
                // Returns without waiting for the call, so only errors thrown while opening the
                // dialer are caught below.
                PhoneDialer.Open(Translations.Translations.SalesTelnr);
            }
            catch (ArgumentNullException anEx)
            {
                this.Log().Warn(anEx, "Number was null or white space");
            }
            catch (FeatureNotSupportedException ex)
            {
                this.Log().Warn(ex, "Phone Dialer is not supported on this device");
            }
            catch (Exception ex)
            {
                this.Log().Warn(ex, "Other error has occurred");
            }
        }
    }
}
