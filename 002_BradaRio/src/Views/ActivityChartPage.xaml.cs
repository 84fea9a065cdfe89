/*
 * Builds a chart page for one animal, with a toolbar item that reruns the view model's chart fetch
 * and, in demo mode, an explanation box.
 */
using System;
using System.Reactive.Linq;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace BradaRio.Views;

public partial class ActivityChartPage
{
    public ActivityChartViewModel ViewModel;

    public ActivityChartPage(AnimalModel Animal)
    {
        ViewModel = new ActivityChartViewModel(Animal);
        // Set before InitializeComponent, so the XAML bindings find this view model when they are
        // created.
        BindingContext = ViewModel;

        InitializeComponent();

        //reload
        ToolbarItems.Add(new ToolbarItem(
            Translations.Translations.Reload, "synchronize.png",
            () =>
            {
                // Subscribing runs the command; the empty handlers discard its result and any
                // error.
                ViewModel.FetchChart.Execute().Subscribe(
                    _ =>
                    {
                    },
                    _ =>
                    {
                        // Error
                    }
                );
            }, priority: 0));

        if (Demo.DemoState.DemoMode)
        {
            var exp = new ExplanationBox
            {
                Text = ViewModel.ExplanationText
            };
            // Placed at column 0, row 0; this needs the grid that InitializeComponent creates.
            grid.Children.Add(exp, 0, 0);
        }
    }
}
