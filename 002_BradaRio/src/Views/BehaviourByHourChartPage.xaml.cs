/*
 * Page that shows an animal's behaviour-by-hour chart, with a reload toolbar button and, in demo
 * mode, an explanatory text box.
 */
using System;
using BradaRio.Demo;
using BradaRio.Models;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BehaviourByHourChartPage
{
    public BehaviourByHourChartViewModel ViewModel;
    public BehaviourByHourChartPage(AnimalModel Animal)
    {
        this.ViewModel = new BehaviourByHourChartViewModel(Animal);
        // Set before InitializeComponent so the XAML bindings resolve against this view model when
        // the page is built.
        this.BindingContext = this.ViewModel;
        this.InitializeComponent();

        this.ToolbarItems.Add(new ToolbarItem(Translations.Translations.Reload, "synchronize.png",
        () =>
        {
            this.ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { });
        }));

        if(DemoState.DemoMode){
            var expl_box = new ExplanationBox();
            expl_box.Text = ViewModel.ExplanationText;
            // Top-left cell: column 0, row 0.
            grid.Children.Add(expl_box, 0, 0);
        }
    }
}
