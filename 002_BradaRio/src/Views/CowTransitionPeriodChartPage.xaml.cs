/*
 * Builds the transition period chart page for one animal. It binds the page to a view model made
 * from that animal and adds a reload toolbar button that runs FetchChart again.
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
    public partial class CowTransitionPeriodChartPage : ContentPage
    {
        public CowTransitionPeriodChartViewModel ViewModel;

        public CowTransitionPeriodChartPage(Models.AnimalModel Animal)
        {
            ViewModel = new CowTransitionPeriodChartViewModel(Animal);
            BindingContext = ViewModel;
            this.InitializeComponent();
            ToolbarItems.Add(new ToolbarItem(
                Translations.Translations.Reload,
                "synchronize.png",
                () => ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { })));

            // In demo mode, an explanation box with the view model's text goes in cell 0,0 of
            // grid. That grid only exists after InitializeComponent has run.
            if (Demo.DemoState.DemoMode)
            {
                var myExplanationBox = new ExplanationBox();
                myExplanationBox.Text = ViewModel.ExplanationText;
                grid.Children.Add(myExplanationBox, 0, 0);
            }
        }
    }
}
