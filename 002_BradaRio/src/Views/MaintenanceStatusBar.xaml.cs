/*
 * A panel that binds to its own new view model and, when clicked, pushes a maintenance page onto
 * the home page's detail navigation.
 */
using BradaRio.Translations;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MaintenanceStatusBar : ContentView
	{
		public MaintenanceStatusBarViewModel ViewModel { get; set; }
		public MaintenanceStatusBar()
		{
			ViewModel = new MaintenanceStatusBarViewModel();
			// Set before InitializeComponent, so XAML bindings resolve against this view model.
			BindingContext = ViewModel;
			InitializeComponent();
		}
		
		private async void Maintenance_OnClicked(object sender, System.EventArgs e)
		{
			// Requires the app's main page to be a MasterDetailHomePage.
			await (Xamarin.Forms.Application.Current.MainPage as MasterDetailHomePage).Detail.Navigation.PushAsync(new global::Views.MaintenancePage(), true);
		}
	}
}
