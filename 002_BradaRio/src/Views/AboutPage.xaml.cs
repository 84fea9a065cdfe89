/*
 * Page that builds its view model from the given authorization service and sets it as binding
 * context before loading the XAML layout.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BradaRio.ViewModels;
using BradaRio.Services;
using Akavache;
using System.Reactive.Linq;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPageViewModel ViewModel;
        public AboutPage(IAuthorizationService authorizationService)
        {
            ViewModel = new AboutPageViewModel(authorizationService);
            // Set before InitializeComponent, so the XAML elements inherit this view model as they
            // are created.
            BindingContext = ViewModel;

            InitializeComponent();
        }
    }
}
