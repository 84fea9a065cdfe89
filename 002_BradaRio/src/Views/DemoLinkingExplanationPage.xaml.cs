/*
 * Builds the cow-linking selection page from a new LinkingSelectCowViewModel through
 * LoadPageAnalyzed.Load and pushes it onto the detail navigation of the application's
 * master-detail home page.
 */
using System;
using BradaRio.Translations;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BradaRio.Utilities;

namespace Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoLinkingExplanationPage : ContentPage
    {
        public DemoLinkingExplanationPage()
        {
            InitializeComponent();
        }
        
        private async void NavigateToLinking(object? sender, EventArgs e)
        {
            var LinkingSelectCowPage = LoadPageAnalyzed.Load(() => new LinkingSelectCowViewModel(), vm => new BradaRio.Views.LinkingSelectCowPage(vm));
            // Application.Current.MainPage must be a MasterDetailHomePage, or the cast throws
            // InvalidCastException inside this async void handler.
            await ((BradaRio.Views.MasterDetailHomePage)Application.Current.MainPage).Detail.Navigation.PushAsync(LinkingSelectCowPage);
        }
    }
}
