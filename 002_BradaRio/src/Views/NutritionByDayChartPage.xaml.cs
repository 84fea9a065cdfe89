/*
 * Builds a page bound to a NutritionByDayChartViewModel for the given group, and starts the view
 * model's chart fetch while the page is being constructed.
 */
using System;
using System.Reactive;
using BradaRio.Models;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NutritionByDayChartPage : ContentPage
    {
        public NutritionByDayChartViewModel ViewModel;

        public NutritionByDayChartPage(GroupModel Group)
        {
            ViewModel = new NutritionByDayChartViewModel(Group);
            BindingContext = ViewModel;

            // Execute only runs once subscribed, so the empty handlers start the fetch, and the
            // error handler keeps a failed fetch from throwing here.
            ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { });

            InitializeComponent();
        }
    }
}
