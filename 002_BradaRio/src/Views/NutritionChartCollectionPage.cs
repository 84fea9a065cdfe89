/*
 * Shows two chart tabs for one group, by day and by hour, with tab scrolling and Android swipe
 * paging turned off. The page title follows the by-day view model's Nutrition: each non-null value
 * sets the title to the group name with the cow count in brackets. A Reload toolbar button re-runs
 * the fetch command on both chart view models.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using Splat;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BradaRio.Views
{
	public class NutritionChartCollectionPage : CustomTabbedPage
    {
        [Reactive]
        public BradaRio.Models.GroupModel Group { get; set; }

        public NutritionChartCollectionPage(BradaRio.Models.GroupModel GroupToShow)
		{
            TabsScrollable = false;
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
            Group = GroupToShow;
            var nutritionByDay = new NutritionByDayChartPage(Group);
            var nutritionByHour = new NutritionByHourChartPage(Group);
            
            nutritionByDay.ViewModel.WhenAnyValue(x => x.Nutrition).Where(x => x != null).Subscribe(x =>
            {
                // Title is a UI property, so it is set on the main thread. For example, a group
                // named Herd A with 12 cows gives "Herd A (12)".
                Device.BeginInvokeOnMainThread(() => Title = Group.Name + " (" + x.NumberOfCowsInGroup.ToString() + ")");

            });


            // Add order sets the tab order, so the by-day chart is the first tab.
            Children.Add(nutritionByDay);
            Children.Add(nutritionByHour);

            ToolbarItems.Add(new ToolbarItem(BradaRio.Translations.Translations.Reload, "synchronize.png", () =>
            {
                // Each fetch is started by its own empty subscription, which also ignores errors,
                // so one failing fetch does not stop the other.
                nutritionByDay.ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { });
                nutritionByHour.ViewModel.FetchChart.Execute().Subscribe(_ => { }, _ => { });

            }, ToolbarItemOrder.Default, 1));


        }

        
	}
}
