/*
 * Shows one animal at a time across a set of tabbed detail and chart pages, and lets the user step
 * through a list of animals. The constructor builds the view model from the animal list, then adds
 * a tab for each page the security model permits. It then selects the requested tab and wires the
 * previous/next toolbar commands. Each next/previous command goes through SetCurrentAnimal, which
 * copies the view model's CurrentAnimal into every page that was created. The view model's
 * Position drives the page title.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BradaRio.Views
{
    /// <summary>
    /// Every page field except the detail and events pages may stay null when the matching
    /// permission is missing, so each use of them is null-checked.
    /// </summary>
    public class CowDetailsCollectionPage : CustomTabbedPage
    {
        private readonly PageAnalyticsHelper _pageAnalyticsHelper;
        private readonly CowDetailPage _cowDetailPage;
        private readonly CowEventsPage _cowEventsPage;
        private readonly ActivityChartPage _activityChartPage;
        private readonly BehaviourChartPage _behaviourChartPage;
        private readonly BehaviourByHourChartPage _behaviourByHourChartPage;
        private readonly TemperatureChartPage _temperatureChartPage;
        private readonly CowTransitionPeriodChartPage _cowTransitionPeriodChartPage;
        private readonly CowNutritionChartPage _cowNutritionChartPage;

        public CowDetailsCollectionViewModel ViewModel { get; }
        /// <summary>
        /// Android offscreen page limit. At most eight tabs are added, so a limit of 10 covers
        /// every tab and keeps each one loaded rather than rebuilt when the user switches tabs.
        /// </summary>
        private readonly int _numberOfPagesKeepingInIdleState = 10;

        public CowDetailsCollectionPage(SecurityPageModel security, IReadOnlyList<AnimalModel> animalList, AnimalModel intialAnimal, CurrenCollectionPage initialPage)
        {
            TabsScrollable = true;
            _pageAnalyticsHelper = new PageAnalyticsHelper(nameof(CowDetailsCollectionPage));
            // Set before any children are added, so the limit applies to the pager from its first
            // layout.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetOffscreenPageLimit(_numberOfPagesKeepingInIdleState);
            _pageAnalyticsHelper.StartViewModelConstructor();
            ViewModel = new CowDetailsCollectionViewModel();
            // Must run before any page is created, because every page below is built with
            // ViewModel.CurrentAnimal.
            ViewModel.SetAnimals(animalList, intialAnimal);
            _pageAnalyticsHelper.FinishedViewModelConstructor();
            // Subscribed here so the title follows Position from the start.
            SetTitle();
            // Swiping between tabs is turned off on Android, so tabs change only by tapping or by
            // SetCurrentPage.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
            SelectedTabColor = Color.Black;
            UnselectedTabColor = Color.Gray;

            _cowDetailPage = new CowDetailPage(ViewModel.CurrentAnimal, true);
            Children.Add(_cowDetailPage);

            // These handlers run only when the detail page's command fires, which is after the
            // constructor has finished. By then the chart page fields they select have been
            // assigned or left null.
            _cowDetailPage.ViewModel.NavigateToBehaviourChartCommand.Subscribe(_ =>
            {
                // The behaviour command selects the by-hour chart, not BehaviourChart.
                SetCurrentPage(CurrenCollectionPage.BehaviourByHourChart);
            });

            _cowDetailPage.ViewModel.NavigateToActivityChartCommand.Subscribe(_ =>
            {
                SetCurrentPage(CurrenCollectionPage.ActivityChart);
            });

            _cowDetailPage.ViewModel.NavigateToTransitionPeriodChartCommand.Subscribe(_ =>
            {
                SetCurrentPage(CurrenCollectionPage.CowTransitionPeriodChartPage);
            });

            // Tab order follows the order of Children.Add: details, activity, behaviour, behaviour
            // by hour, temperature, transition period, nutrition, events.
            if (security.ContainsPermission(Permissions.KoeDetailsActiviteit))
            {
                _activityChartPage = new ActivityChartPage(ViewModel.CurrentAnimal);
                Children.Add(_activityChartPage);
            }

            if (security.ContainsPermission(Permissions.KoeDetailsGedrag))
            {
                _behaviourChartPage = new BehaviourChartPage(ViewModel.CurrentAnimal);
                _behaviourByHourChartPage = new BehaviourByHourChartPage(ViewModel.CurrentAnimal);
                Children.Add(_behaviourChartPage);
                Children.Add(_behaviourByHourChartPage);
            }

            if (security.ContainsPermission(Permissions.KoeDetailsTemperatuur))
            {
                _temperatureChartPage = new TemperatureChartPage(ViewModel.CurrentAnimal);
                // On iOS these pages get 40 units of top padding. The detail, activity and
                // behaviour pages do not.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _temperatureChartPage.Padding = new Thickness(0, 40, 0, 0);
                }

                Children.Add(_temperatureChartPage);
            }

            if (security.ContainsPermission(Permissions.KoeDetailsTransitiePeriode))
            {
                _cowTransitionPeriodChartPage = new CowTransitionPeriodChartPage(ViewModel.CurrentAnimal);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _cowTransitionPeriodChartPage.Padding = new Thickness(0, 40, 0, 0);
                }

                Children.Add(_cowTransitionPeriodChartPage);
            }

            if (security.ContainsPermission(Permissions.KoeDetailsNutrition))
            {
                _cowNutritionChartPage = new CowNutritionChartPage(ViewModel.CurrentAnimal);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _cowNutritionChartPage.Padding = new Thickness(0, 40, 0, 0);
                }

                Children.Add(_cowNutritionChartPage);
            }

            // Created regardless of permissions, so the events tab is always present as the last
            // tab.
            _cowEventsPage = new CowEventsPage(ViewModel.CurrentAnimal);
            if (Device.RuntimePlatform == Device.iOS)
            {
                _cowEventsPage.Padding = new Thickness(0, 40, 0, 0);
            }

            Children.Add(_cowEventsPage);

            // Runs only after all children are added. Selecting an earlier tab would find its
            // field still null and leave the selection unchanged.
            SetCurrentPage(initialPage);

            // Priority 1 and 2 place Previous before Next within the default toolbar order.
            ToolbarItems.Add(new ToolbarItem
            {
                Text = Translations.Translations.PreviousCow,
                IconImageSource = "undo.png",
                Command = ViewModel.PreviousCowCommand,
                Order = ToolbarItemOrder.Default,
                Priority = 1,
            });

            ToolbarItems.Add(new ToolbarItem
            {
                Text = Translations.Translations.NextCow,
                IconImageSource = "redo.png",
                Command = ViewModel.NextCowCommand,
                Order = ToolbarItemOrder.Default,
                Priority = 2,
            });

            // Both commands feed one handler, and it is moved to the main thread because it sets
            // properties that update the pages' UI.
            ViewModel.NextCowCommand.Merge(ViewModel.PreviousCowCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                SetCurrentAnimal();
            });

            // The pages were constructed with CurrentAnimal already. Calling this again assigns
            // the animal through each view model's property as well.
            SetCurrentAnimal();
        }

        /// <summary>
        /// Each tab change, including the initial selection in the constructor, triggers the
        /// background sync service resolved from Splat's locator.
        /// </summary>
        protected override async void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            await Locator.Current.GetService<IBackgroundSyncService>().Trigger();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _pageAnalyticsHelper.FinishedAppearing(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _pageAnalyticsHelper.FinishedDisappearing();
        }

        private void SetTitle()
        {
            // WhenAnyValue emits the current Position on subscribe, so the title is set once right
            // away and again on every change of animal.
            ViewModel.WhenAnyValue(model => model.Position).Subscribe(i =>
            {
                // Reads ViewModel.Title rather than the emitted position, so the title depends on
                // the view model having updated Title by the time this runs.
                Device.BeginInvokeOnMainThread(() => { Title = ViewModel.Title; });
            });
        }


        /// <summary>
        /// A page that was not created for lack of permission is skipped. For example, without the
        /// temperature permission, _temperatureChartPage stays null and keeps no animal.
        /// </summary>
        private void SetCurrentAnimal()
        {
            if (_cowDetailPage != null)
            {
                // The detail and events pages expose CowToShow, while the chart pages expose
                // Animal.
                _cowDetailPage.ViewModel.CowToShow = ViewModel.CurrentAnimal;
            }

            if (_cowEventsPage != null)
            {
                _cowEventsPage.ViewModel.CowToShow = ViewModel.CurrentAnimal;
            }

            if (_behaviourChartPage != null)
            {
                _behaviourChartPage.ViewModel.Animal = ViewModel.CurrentAnimal;
            }

            if (_activityChartPage != null)
            {
                _activityChartPage.ViewModel.Animal = ViewModel.CurrentAnimal;
            }

            if (_behaviourByHourChartPage != null)
            {
                _behaviourByHourChartPage.ViewModel.Animal = ViewModel.CurrentAnimal;
            }

            if (_temperatureChartPage != null)
            {
                _temperatureChartPage.ViewModel.Animal = ViewModel.CurrentAnimal;
            }

            if (_cowTransitionPeriodChartPage != null)
            {
                _cowTransitionPeriodChartPage.ViewModel.Animal = ViewModel.CurrentAnimal;
            }

            if (_cowNutritionChartPage != null)
            {
                _cowNutritionChartPage.ViewModel.Animal = ViewModel.CurrentAnimal;
            }
        }

        /// <summary>
        /// Maps the enum value to its tab. When the matching page was not created, CurrentPage
        /// stays as it was, for example on the first tab, with no error.
        /// </summary>
        private void SetCurrentPage(CurrenCollectionPage currentPage)
        {
            switch (currentPage)
            {
                case CurrenCollectionPage.CowDetails:
                    if (_cowDetailPage != null)
                    {
                        CurrentPage = _cowDetailPage;
                    }

                    break;
                case CurrenCollectionPage.CowEvents:
                    if (_cowEventsPage != null)
                    {
                        CurrentPage = _cowEventsPage;
                    }

                    break;
                case CurrenCollectionPage.ActivityChart:
                    if (_activityChartPage != null)
                    {
                        CurrentPage = _activityChartPage;
                    }

                    break;
                case CurrenCollectionPage.BehaviourChart:
                    if (_behaviourChartPage != null)
                    {
                        CurrentPage = _behaviourChartPage;
                    }

                    break;
                case CurrenCollectionPage.BehaviourByHourChart:
                    if (_behaviourByHourChartPage != null)
                    {
                        CurrentPage = _behaviourByHourChartPage;
                    }

                    break;
                case CurrenCollectionPage.TemperatureChart:
                    if (_temperatureChartPage != null)
                    {
                        CurrentPage = _temperatureChartPage;
                    }

                    break;
                case CurrenCollectionPage.CowTransitionPeriodChartPage:
                    if (_cowTransitionPeriodChartPage != null)
                    {
                        CurrentPage = _cowTransitionPeriodChartPage;
                    }

                    break;
                // Any enum value without a case above throws, whether it comes from initialPage or
                // from a navigation command.
                default:
                    throw new ArgumentOutOfRangeException(nameof(currentPage), currentPage, null);
            }
        }
    }
}
