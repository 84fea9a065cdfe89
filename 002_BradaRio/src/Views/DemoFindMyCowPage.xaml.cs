/*
 * Builds a translated connection-error message and shows it only if the device lacks full internet
 * access when the page is constructed.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoFindMyCowPage : ContentPage
    {
        public DemoFindMyCowPage()
        {
            InitializeComponent();

            errorMessage.Text = BradaRio.Translations.Translations.Error + ": " + BradaRio.Translations.Translations.Message_PleaseCheckYourInternetConnection;

            // Checked once here, so visibility does not follow later connectivity changes; any
            // state except Internet shows the message.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                errorMessage.IsVisible = true;
            else
                errorMessage.IsVisible = false;
        }
    }
}
