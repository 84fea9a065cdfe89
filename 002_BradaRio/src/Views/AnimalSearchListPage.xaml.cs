/*
 * A Xamarin.Forms page that shows a view model's animal list, feeds search-bar text into the view
 * model and forwards row taps and alert-button presses to view-model commands. The page's own
 * reactive commands wrap the view model's commands and log any exception they throw. The list is
 * rebound each time the view model's collection changes.
 */
using BradaRio.Models;
using BradaRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnimalSearchListPage : ContentPage, IEnableLogger
    {
        public BaseAnimalListViewModel ViewModel { get; set; }

        public ReactiveCommand<Unit, Unit> AnimalGroupFilterCommand { get; set; }
        public ReactiveCommand<AnimalModel, Unit> NavigateToCowDetailCommand { get; set; }
        public ReactiveCommand<AlertButton, Unit> NavigateToChartCommand { get; set; }

        public AnimalSearchListPage(BaseAnimalListViewModel viewModel, SecurityPageModel security)
        {
            ViewModel = viewModel;
            // Set before InitializeComponent so that bindings created by the XAML find the view
            // model at once.
            BindingContext = ViewModel;
            InitializeComponent();

            ((System.Collections.Specialized.INotifyCollectionChanged)ViewModel.AnimalsList).CollectionChanged += (sender, e) =>
            {
                // Nulling and then reassigning the same collection forces the list to rebuild on
                // every add, remove or reset.
                AnimalsList.ItemsSource = null;
                AnimalsList.ItemsSource = ViewModel.AnimalsList;
            };
            AnimalSearchBar.TextChanged += SearchBar_OnTextChanged;
            AnimalSearchBar.SearchButtonPressed += SearchBar_OnSearch;
            AnimalSearchBar.Focus();
            
            NavigateToCowDetailCommand = ReactiveCommand.Create<AnimalModel>(animal =>
            {
                if (animal != null)
                {
                    // The command runs only once subscribed, and the empty error handler keeps its
                    // failure from being rethrown here.
                    ViewModel.AnimalSelectionCommand
                        .Execute(animal)
                        .Subscribe(_ => { }, _ => { });
                    // Clearing the selection lets the same row be tapped again.
                    AnimalsList.SelectedItem = null;
                }
            });

            // Exceptions thrown inside the command body arrive here and are logged.
            NavigateToCowDetailCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    this.Log().Error(exception, "Error in NavigateToCowDetailCommand");
                });

            NavigateToChartCommand = ReactiveCommand.Create<AlertButton>(button =>
            {
                if (button != null)
                {
                    // Passes the button's animal and alert type as one tuple.
                    ViewModel.NavigateToChartCommand
                        .Execute((button.Animal, button.CurrentAlertType))
                        .Subscribe(x => { }, x => { });
                }
            });

            NavigateToChartCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    this.Log().Error(exception, "Error in NavigateToChartCommand");
                });
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refocuses the search bar each time the page is shown again.
            AnimalSearchBar.Focus();
        }
        
        private void SearchBar_OnSearch(object sender, EventArgs e)
        {
            ViewModel.SearchTerm = AnimalSearchBar.Text;
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke updates the search term, so the search button only repeats the same
            // assignment.
            ViewModel.SearchTerm = AnimalSearchBar.Text;
        }
    }
}
