/*
 * Page that shows an animal's temperature chart, offers a reload toolbar button, and adds an
 * explanation box in demo mode.
 */
using System;
using BradaRio.Demo;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TemperatureChartPage
{
    public TemperatureChartViewModel ViewModel;
    public TemperatureChartPage(Models.AnimalModel Animal)
    {
        this.ViewModel = new TemperatureChartViewModel(Animal);
        this.BindingContext = this.ViewModel;
        this.InitializeComponent();

        this.ToolbarItems.Add(new ToolbarItem(Translations.Translations.Reload, "synchronize.png",
        () =>
        {
            // Empty handlers swallow results and errors so a failed reload cannot throw here.
            this.ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { });
        }));

        if(DemoState.DemoMode){
            var expl_box = new ExplanationBox();
            expl_box.Text = ViewModel.ExplanationText;
            // grid comes from the XAML, so this must run after InitializeComponent.
            grid.Children.Add(expl_box, 0, 0);
        }
    }
}
