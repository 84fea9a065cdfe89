/*
 * Creates a page whose XAML, compiled at build time, binds against a new view model that the page
 * makes for itself.
 */
namespace Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DemoContactUsPage : global::Xamarin.Forms.ContentPage {
        
        private global::BradaRio.ViewModels.DemoContactUsPageViewModel ViewModel
        {
            get;
        }

        public DemoContactUsPage() {
            ViewModel = new global::BradaRio.ViewModels.DemoContactUsPageViewModel();
            // Set before InitializeComponent, so the bindings it creates resolve against this view
            // model at once.
            BindingContext = ViewModel;
            InitializeComponent();
        }
    }
}
