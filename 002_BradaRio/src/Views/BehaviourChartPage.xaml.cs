/*
 * Builds the behaviour chart page for one animal: its view model becomes the binding context, and
 * a toolbar button reruns the chart fetch.
 */
using System;
using BradaRio.Demo;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.ViewModels;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class BehaviourChartPage : ContentPage
    {
        public BehaviourChartViewModel ViewModel;

        public BehaviourChartPage(AnimalModel Animal)
        {
            ViewModel = new BehaviourChartViewModel(Animal);
            // Set before InitializeComponent so the XAML bindings find the view model as soon as
            // they are created.
            BindingContext = ViewModel;
            InitializeComponent();
            
            ToolbarItems
                .Add(new ToolbarItem(Translations.Translations.Reload, "synchronize.png",
                () =>
                {
                    // Subscribing is what starts the fetch, and the empty error handler keeps a
                    // failed fetch from being rethrown.
                    ViewModel.FetchChart.Execute().Subscribe(model =>
                    {
                        // don't do anything, the binding in the view model is already set
                    }, _ => { });
                }));
          if(DemoState.DemoMode) {
				ExplanationBox explanationBox = new ExplanationBox();
				explanationBox.Text = ViewModel.ExplanationText;

				// Placed in row 0, column 0 of the XAML grid.
				grid.Children.Add(explanationBox, 0, 0);
			}
        }
    }
}
