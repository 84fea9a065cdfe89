/*
 * Shows one animal's details: a view model built from the animal and the alert-button flag becomes
 * the binding context before the XAML loads, and demo mode adds an explanation box.
 */
using BradaRio.Demo;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.ViewModels;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CowDetailPage : ContentPage, IEnableLogger
    {
        public CowDetailViewModel ViewModel { get; set; }

        public CowDetailPage(AnimalModel animal, bool showActionAlertButton)
        {
            ViewModel = new CowDetailViewModel(animal, showActionAlertButton);
            BindingContext = ViewModel;

            IconImageSource = "Cow.png";
            ViewModel.CowToShow = animal;
           
            InitializeComponent();

            // The grid exists only after InitializeComponent, so the box is added here, in column
            // 0, row 0.
            if (DemoState.DemoMode)
            {
                ExplanationBox explanationBox = new ExplanationBox { Text = Translations.Translations.DemoExplanationCowDetails };
                grid.Children.Add(explanationBox, 0, 0);
            }
        }
    }
}
