/*
 * Builds the event page for one animal. The constructor creates a view model for that animal, sets
 * it as the binding context and sets the page icon. It then loads the XAML layout, and in demo
 * mode it adds an explanation box to the layout's grid.
 */
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BradaRio.Models;
using BradaRio.Demo;
using BradaRio.ViewModels;
using BradaRio.Translations;

namespace BradaRio.Views
{
    public partial class CowEventsPage : ContentPage
    {
        public CowEventsViewModel ViewModel;

        public CowEventsPage(AnimalModel animal)
        {
            ViewModel = new CowEventsViewModel(animal);
            BindingContext = ViewModel;
            IconImageSource = "CowEvents.png";
            ViewModel.CowToShow = animal;
            // This must run before the demo block, because it creates the grid that the
            // explanation box is added to.
            InitializeComponent();

            if (DemoState.DemoMode)
            {
                ExplanationBox explanationBox = new ExplanationBox();
                explanationBox.Text = Translations.Translations.DemoExplanationCowEvents;
                // The box goes into column 0, row 0.
                grid.Children.Add(explanationBox,0,0);
            }
        }
    }
}
