/*
 * Builds the tab pager for an animal's details. A details tab comes first, then chart tabs, each
 * added only if the current user's security holds its permission, and an events tab last. Each tab
 * is a Xamarin.Forms page for the shared view model's current animal, turned into a support
 * fragment and added to a pager adapter that a TabLayout follows. Commands on the details page
 * switch to another tab by matching its content description against a translated title. The
 * adapter is disposed with the view, and the selected tab index is written into saved state.
 */
using System;
using System.Reactive.Disposables;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using BradaRio.Services;
using BradaRio.ViewModels;
using BradaRio.Views;
using BradaRio.Utilities;
using Google.Android.Material.Tabs;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ContentPage = Xamarin.Forms.ContentPage;
using Fragment = AndroidX.Fragment.App.Fragment;
using View = Android.Views.View;
using BradaRio.Translations;

namespace BradaRio.Activities
{
    public class CowDetailsTabsFragment : ViewModelAwareFragment<CowDetailsCollectionViewModel>
    {
        CompositeDisposable? _viewDisposables;
        public GenericFragmentPagerAdapter Adapter { get; private set; }

        /// <summary>
        /// Bundle key under which the selected tab index is saved.
        /// </summary>
        const string CURRENT_TAB = "CURRENT_TAB";

        public override void OnCreate(Android.OS.Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Forms must be initialised before the pages are created in OnCreateView.
            Forms.Init(Context!, savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup? container, Android.OS.Bundle? savedInstanceState)
        {
            // Created for each view and disposed in OnDestroyView, so the adapter lives only as
            // long as the view.
            _viewDisposables = new CompositeDisposable();
            var view = inflater.Inflate(Resource.Layout.CowDetailsTabsFragmentLayout, container, false);
            ViewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            TabLayout = view.FindViewById<TabLayout>(Resource.Id.TabLayout);

            // Uses the child fragment manager because the tab fragments are nested inside this
            // fragment.
            Adapter = new GenericFragmentPagerAdapter(Context, ChildFragmentManager);
            Adapter.DisposeWith(_viewDisposables!);
            ViewPager.Adapter = Adapter;
            // SetupWithViewPager creates the tabs from the adapter. Icons are set in
            // UpdateTabIcons once all pages are added.
            TabLayout.SetupWithViewPager(ViewPager);

            //Cow Detail Page

            CowDetailPage cowDetailPage = new CowDetailPage(ViewModel!.CurrentAnimal, false);
            // Each page gets the animal that is current when the view is created.
            Fragment cowDetailsTab = cowDetailPage.CreateSupportFragment(Context!);
            Adapter.AddFragment(cowDetailsTab, Translations.Translations.CowDetails, Resource.Drawable.ic_info);
            // "Hour" is the title of the hourly behaviour tab, so this command opens that tab. If
            // a tab is absent because of permissions, SetCurrentPage falls back to the first tab.
            cowDetailPage.ViewModel!.NavigateToBehaviourChartCommand
                .Subscribe(navigateToBehaviourChart => { SetCurrentPage(Translations.Translations.Hour); });
            cowDetailPage.ViewModel!.NavigateToActivityChartCommand
                .Subscribe(navigateToActivityChart => { SetCurrentPage(Translations.Translations.Activity); });
            cowDetailPage.ViewModel!.NavigateToTransitionPeriodChartCommand.Subscribe(
                navigateToTransitionPeriodChartCommand =>
                {
                    SetCurrentPage(Translations.Translations.TransitionPeriod);
                });

            // Authorization from this page on
            var authorizationService = Locator.Current.GetService<IAuthorizationService>();
            // From here on, every tab except the events tab depends on one permission check.
            var security = authorizationService.CurrentSecurity;
            // Laying Activity   
            if (security.ContainsPermission(Enums.Permissions.KoeDetailsActiviteit))
            {
                var activityChartPage = new ActivityChartPage(ViewModel!.CurrentAnimal);
                Fragment activityTab = activityChartPage.CreateSupportFragment(Context!);
                Adapter.AddFragment(activityTab, Translations.Translations.Activity, Resource.Drawable.ic_Activity);
            }

            // Behaviour by Day
            if (security.ContainsPermission(Enums.Permissions.KoeDetailsGedrag))
            {
                var behaviourChartPage = new BehaviourChartPage(ViewModel!.CurrentAnimal);
                Fragment behaviourTab = behaviourChartPage.CreateSupportFragment(Context!);
                Adapter.AddFragment(behaviourTab, Translations.Translations.Day, Resource.Drawable.ic_Behaviour);
                // Both behaviour tabs, by day and by hour, share one permission.
                var behaviourByHourChartPage = new BehaviourByHourChartPage(ViewModel!.CurrentAnimal);
                Fragment behaviourByHourTab = behaviourByHourChartPage.CreateSupportFragment(Context!);
                Adapter.AddFragment(behaviourByHourTab, Translations.Translations.Hour, Resource.Drawable.ic_Behaviour);
            }
            

            // Temperature Chart
            if (security.ContainsPermission(Enums.Permissions.KoeDetailsTemperatuur))
            {
                var temperatureChartPage = new TemperatureChartPage(ViewModel!.CurrentAnimal);
                Fragment temperatureTab = temperatureChartPage.CreateSupportFragment(Context!);
                Adapter.AddFragment(temperatureTab, Translations.Translations.Temperature, Resource.Drawable.ic_temperature);
            }
            // Transition Period Chart
            if (security.ContainsPermission(Enums.Permissions.KoeDetailsTransitiePeriode))
            {
                var cowTransitionPeriodChartPage = new CowTransitionPeriodChartPage(ViewModel!.CurrentAnimal);
                Fragment transitionPeriodTab = cowTransitionPeriodChartPage.CreateSupportFragment(Context!);
                Adapter.AddFragment(transitionPeriodTab, Translations.Translations.TransitionPeriod, Resource.Drawable.ic_TransitionPeriod);
            }

            // Nutrition Chart
            if (security.ContainsPermission(Enums.Permissions.KoeDetailsNutrition))
            {
                var cowNutritionChartPage = new CowNutritionChartPage(ViewModel!.CurrentAnimal);
                Fragment nutritionTab = cowNutritionChartPage.CreateSupportFragment(Context!);
                Adapter.AddFragment(nutritionTab, Translations.Translations.Nutrition, Resource.Drawable.ic_nutrition);
            }

            // Events of cow
            var cowEventsPage = new CowEventsPage(ViewModel!.CurrentAnimal);
            Fragment cowEventsTab = cowEventsPage.CreateSupportFragment(Context!);
            Adapter.AddFragment(cowEventsTab, Translations.Translations.CowEvents, Resource.Drawable.ic_Events);

            // Runs after the last page is added, so every tab gets its icon.
            UpdateTabIcons();
            return view;
        }

        public override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves the index of the tab shown when state is saved.
            outState.PutInt(CURRENT_TAB, ViewPager!.CurrentItem);
        }

        private void UpdateTabIcons()
        {
            for (int i = 0; i < Adapter!.Count; i++)
            {
                // Tab i shows the icon of adapter page i; the loop relies on there being a tab for
                // every page.
                TabLayout!.GetTabAt(i)!.SetIcon(Adapter.GetIcon(i));
            }
        }

        /// <summary>
        /// Scans the tabs for one whose content description equals the given name and falls back to
        /// index 0 when none matches. Example: with all permissions the tabs are details 0,
        /// activity 1, day 2 and hour 3, so "Hour" selects index 3.
        /// </summary>
        void SetCurrentPage(String currentPageName)
        {
            int currentTab = 0;
            for (int i = 0; i < Adapter.Count; i++)
            {
                var tab = TabLayout.GetTabAt(i);
                if (tab.ContentDescription == currentPageName)
                {
                    currentTab = tab.Position;
                    break;
                }
            }

            // Moves the tab indicator and the pager to the same index, with animation.
            TabLayout.SetScrollPosition(currentTab, 0f, true);
            ViewPager.SetCurrentItem(currentTab, true);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Disposes the adapter and any other disposables added for this view.
            _viewDisposables!.Dispose();
        }

        public CowDetailViewModel? CowDetailsViewModel { get; set; }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }

        public TabLayout TabLayout { get; set; }

        public ViewPager ViewPager { get; set; }
        public CowEventsViewModel CowEventsViewModel { get; private set; }
        public ActivityChartViewModel ActivityChartViewModel { get; private set; }
        public BehaviourChartViewModel BehaviourChartViewModel { get; private set; }
        public BehaviourByHourChartViewModel BehaviourByHourChartViewModel { get; private set; }
        public TemperatureChartViewModel TemperatureChartViewModel { get; private set; }
        public CowTransitionPeriodChartViewModel CowTransitionPeriodChartViewModel { get; private set; }
    }
}
