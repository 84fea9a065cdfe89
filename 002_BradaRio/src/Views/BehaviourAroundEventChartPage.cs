/*
 * Builds a tabbed screen with two behaviour charts, one around dry-off and one around calving,
 * each drawn in an OxyPlot view whose model comes from its own BehaviourAroundEventViewModel. The
 * collection page creates both chart pages and keeps references to them, so its toolbar handlers
 * can reach each page's ViewModel directly. Reload re-runs the fetch command of the visible tab
 * only, while the period picker writes the same month count into both view models.
 */
using System;
using ReactiveUI;
using Xamarin.Forms;
using BradaRio.Models;
using System.Reactive;
using BradaRio.Enums;
using BradaRio.Translations;
using BradaRio.ViewModels;
using Xamarin.Forms.Shapes;
using BradaRio.Demo;

namespace BradaRio.Views
{
    class BaseBehaviourAroundEventChartPage : ContentPage
    {
        public BehaviourAroundEventViewModel ViewModel;

        public BaseBehaviourAroundEventChartPage(CowEvent cowEvent, String icon, String explanationText)
        {
            var plotView = new OxyPlot.Xamarin.Forms.PlotView()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };

            // In demo mode an explanation sits in an auto-height first row and the chart fills the
            // remaining star row; otherwise the chart is the whole page.
            if (DemoState.DemoMode)
            {
                var explanation = new ExplanationBox{Text = explanationText};
                // Puts the chart in the second row; the explanation keeps the default row 0.
                plotView.SetValue(Grid.RowProperty, 1);
                Content = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto},
                        new RowDefinition { Height = GridLength.Star},
                    },
                    Children =
                    {
                        explanation,
                        plotView
                    }
                };
            }
            else
            {
                Content = plotView;
            }
            
            ViewModel = new BehaviourAroundEventViewModel(cowEvent, icon);
            BindingContext = ViewModel;
            Title = ViewModel.Title;
            IconImageSource = ViewModel.Icon;
            // Binds the plot to the view model's model, so the chart shows whatever the view model
            // puts into that PlotModel.
            plotView.Model = ViewModel.ChartModel.PlotModel;
        }
    }

    public class CustomTabbedPage : TabbedPage
    {
        public bool TabsScrollable { get; set; }

        public CustomTabbedPage()
        {
            TabsScrollable = false;
        }
    }

    public class BehaviourAroundEventChartCollectionPage : CustomTabbedPage
    {
        public BehaviourAroundEventChartCollectionPage()

        {
            TabsScrollable = false;
            Title = Translations.Translations.BehaviourAroundEvent;
            // On Android, tabs then change only by tapping a tab, not by swiping.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSwipePagingEnabled(
                On<Xamarin.Forms.PlatformConfiguration.Android>(), false);

            var behaviourAroundDryOffChartPage = new BaseBehaviourAroundEventChartPage(
                cowEvent: CowEvent.DryOff,
                icon: "BehaviourGraph.png",
                explanationText: Translations.Translations.DemoExplanationBehaviorAroundDryOff
            );

            var behaviourAroundCalvingChartPage = new BaseBehaviourAroundEventChartPage(
                cowEvent: CowEvent.Calving,
                icon: "BehaviourGraph.png",
                explanationText: Translations.Translations.DemoExplanationBehaviorAroundCalving
            );

            Children.Add(behaviourAroundDryOffChartPage);
            Children.Add(behaviourAroundCalvingChartPage);

            // The reload action compares CurrentPage with each stored page, so only the visible
            // tab is refetched.
            ToolbarItems.Add(new ToolbarItem(Translations.Translations.Reload, "synchronize.png", () =>
            {
                if (CurrentPage == behaviourAroundDryOffChartPage)
                    behaviourAroundDryOffChartPage.ViewModel.FetchChart.Execute()
                        .Subscribe(_ => { }, _ => { });
                if (CurrentPage == behaviourAroundCalvingChartPage)
                    behaviourAroundCalvingChartPage.ViewModel.FetchChart.Execute()
                        .Subscribe(_ => { }, _ => { });
            }, ToolbarItemOrder.Default, 1));

            // The click handler is attached after construction because it must refer to
            // toolbarItem to change its icon.
            var toolbarItem = new ToolbarItem(Translations.Translations.SelectPeriod, "calendar_3.png", () => { });

            toolbarItem.Clicked += async (sender, args) =>
            {
                var str3MAgo = String.Format(Translations.Translations.MonthsAgo, 3);
                var str6MAgo = String.Format(Translations.Translations.MonthsAgo, 6);

                var option = await DisplayActionSheet(Translations.Translations.SelectPeriod,
                    Translations.Translations.Cancel, null, str3MAgo, str6MAgo);

                // The choice is matched against the same formatted labels built above; Cancel or
                // dismissal matches neither, so nothing changes.
                if (option == str3MAgo)
                {
                    // Both pages get the same period, so switching tabs keeps one shared period,
                    // shown by the calendar icon.
                    behaviourAroundDryOffChartPage.ViewModel.PeriodInMonths = 3;
                    behaviourAroundCalvingChartPage.ViewModel.PeriodInMonths = 3;
                    toolbarItem.IconImageSource = "calendar_3.png";
                }
                else if (option == str6MAgo)
                {
                    behaviourAroundDryOffChartPage.ViewModel.PeriodInMonths = 6;
                    behaviourAroundCalvingChartPage.ViewModel.PeriodInMonths = 6;
                    toolbarItem.IconImageSource = "calendar_6.png";
                }
            };

            ToolbarItems.Add(toolbarItem);
        }
    }
}
