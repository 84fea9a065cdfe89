/*
 * Shows an explanation page whose handler builds the delinking cow-selection page from a new view
 * model and pushes it onto the home page's detail navigation stack.
 */
using System;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoDelinkingExplanationPage : ContentPage
    {
        public DemoDelinkingExplanationPage()
        {
            this.InitializeComponent();
        }

        private async void NavigateToDelinking(object sender, EventArgs e)
        {
            var page = BradaRio.Utilities.LoadPageAnalyzed.Load(() => new DelinkingSelectCowViewModel(), vm => new BradaRio.Views.DelinkingSelectCowPage(vm));
            // Pushing onto Detail rather than the root page keeps the master menu in place, and
            // the true argument animates the transition.
            await ((BradaRio.Views.MasterDetailHomePage)Application.Current.MainPage).Detail.Navigation.PushAsync(page, true).ConfigureAwait(true);
        }
    }
}
