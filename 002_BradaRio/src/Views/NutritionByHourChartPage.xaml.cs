/*
 * Shows one group's nutrition-by-hour chart: the constructor builds a view model for the group,
 * binds it, starts the chart fetch, then loads the XAML.
 */
using System;
using BradaRio.Models;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NutritionByHourChartPage : ContentPage
    {
        public NutritionByHourChartViewModel ViewModel;
        public NutritionByHourChartPage(GroupModel Group)
        {
            ViewModel = new NutritionByHourChartViewModel(Group);
            BindingContext = ViewModel;
            // Both handlers are empty, so the fetch result and any error are dropped here; the
            // chart data reaches the page through the view model's bindings.
            ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { });
            InitializeComponent();
        }
    }
}
