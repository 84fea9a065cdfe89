/*
 * Builds the nutrition chart page for one animal. The constructor creates the view model from that
 * animal, binds the page to it, and adds a reload toolbar button that runs its FetchChart command
 * again.
 */
using BradaRio.Translations;
using BradaRio.ViewModels;
using ReactiveUI;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive.Linq;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CowNutritionChartPage : ContentPage
    {
        public CowNutritionChartViewModel ViewModel;

        public CowNutritionChartPage(Models.AnimalModel Animal)
        {
            ViewModel = new CowNutritionChartViewModel(Animal);
            BindingContext = ViewModel;
            this.InitializeComponent();
            // Execute does nothing until it is subscribed to. The empty handlers throw away the
            // result and any error.
            ToolbarItems.Add(new ToolbarItem(
                Translations.Translations.Reload,
                "synchronize.png",
                () => ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { })));

            if (Demo.DemoState.DemoMode)
            {
                var myExplanationBox = new ExplanationBox();
                myExplanationBox.Text = ViewModel.ExplanationText;
                grid.Children.Add(myExplanationBox, 0, 0);
            }
        }


    }
}
