/*
 * A carousel of list pages that all share one view model, with some pages shown only when the
 * user's security model grants a permission. The constructor starts the shared view model, adds
 * the child pages in a fixed order and then adds toolbar items for contact (demo mode only),
 * physical groups, sorting, animal search and a secondary "More" sheet. Sorting asks for a column
 * in an action sheet, stores the choice in settings and reruns the matching order command for
 * whichever page is showing. While the page is visible it listens to the app's pending-goal
 * subject to jump to an alert page, and it triggers a background sync when it appears and on every
 * page change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BradaRio.Demo;
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using Splat;
using Views;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class ModuleCollectionCarouselPage : CarouselPage, IDisposable, IEnableLogger
    {
        /// <summary>
        /// Records the constructor, data-ready, appearing and disappearing phases, so its calls are
        /// spread through the page's lifecycle.
        /// </summary>
        private readonly PageAnalyticsHelper _analyticsHelper;

        private SecurityPageModel Security { get; }
        public ModuleCollectionCarouselViewModel ViewModel { get; set; }
        /// <summary>
        /// The alert pages are kept in fields so HandlePendingGoal and SortLists can select them or
        /// compare against them; each stays null when its permission is absent.
        /// </summary>
        private AnimalListPage HealthAlertList { get; set; }
        private AnimalListPage HeatAlertList { get; set; }
        private AnimalListPage TransitionAlertList { get; set; }
        private GroupAlertsListPage GroupAlertsListPage { get; set; }
        /// <summary>
        /// Unlike the alert pages above, this one is assigned unconditionally in the constructor
        /// and is never null after it.
        /// </summary>
        private RemovedAlertsListPage RemovedAlertsListPage { get; set; }
        /// <summary>
        /// Live only between OnAppearing and OnDisappearing, so pending goals are handled only
        /// while this page is on screen.
        /// </summary>
        private System.IDisposable _pendingGoalSubscription;
        /// <summary>
        /// Latest count from the shared source list, reported to analytics when the view model
        /// raises OnDataReady.
        /// </summary>
        private int _animalCount;
        private SettingsService _settingsService;

        #region Init and overrides

        public ModuleCollectionCarouselPage(SecurityPageModel security)
        {
            Security = security;
            _settingsService = Locator.Current.GetService<SettingsService>();
            _analyticsHelper = new PageAnalyticsHelper("ModuleCollectionCarouselPage");

            _analyticsHelper.StartViewModelConstructor();
            // This one instance is passed to every child list's view model, so filtering and
            // ordering here affect all pages.
            ViewModel = new ModuleCollectionCarouselViewModel(null, null, excludeGroups: true);

            // Subscribed before InitializeCommand runs, so counts produced during initialisation
            // are captured for the data-ready report.
            ViewModel.AllAnimalsSourceList.CountChanged.Subscribe(count => _animalCount = count);
            ViewModel.OnDataReady += (_, _) => _analyticsHelper.DataReady(_animalCount);
            // Subscribing is what runs the command; the empty error handler keeps a failure from
            // being rethrown as an unhandled Rx error.
            ViewModel.InitializeCommand.Execute().Subscribe(_ => { }, _ => { });
            _analyticsHelper.FinishedViewModelConstructor();

            // Loads the XAML part of the page before any children or toolbar items are added to
            // it.
            InitializeComponent();

            // The order of the Children.Add calls must match the label list built in
            // ChangeCurrentPage, because that method selects a child by the index of the chosen
            // label.
            if (security.ContainsPermission(Permissions.KoeOverzichtTochtAttenties))
            {
                HeatAlertList = new AnimalListPage(new HeatAlertListViewModel(ViewModel), security);
                Children.Add(HeatAlertList);
            }

            if (security.ContainsPermission(Permissions.KoeOverzichtGezondheidAttenties))
            {
                HealthAlertList = new AnimalListPage(new HealthAlertListViewModel(ViewModel), security);
                Children.Add(HealthAlertList);
            }

            if (security.ContainsPermission(Permissions.VoedingTransitieAttenties))
            {
                TransitionAlertList = new AnimalListPage(new TransitionAlertsListViewModel(ViewModel), security);
                Children.Add(TransitionAlertList);
            }

            if (security.ContainsPermission(Permissions.VoedingGroepAttenties))
            {
                GroupAlertsListPage = new GroupAlertsListPage(new GroupAlertsListViewModel(ViewModel, null), security);
                Children.Add(GroupAlertsListPage);
            }

            if (security.ContainsPermission(Permissions.Systeeminformatie))
            {
                // Not kept in a field, because nothing else in the page needs to select or compare
                // it.
                Children.Add(new AnimalListPage(new NonSyncCowListViewModel(ViewModel), security));
            }

            Children.Add(new AnimalListPage(new AnimalListViewModel(ViewModel), security));
            Children.Add(new AnimalListPage(FreshCowListViewModel.CreateInstance(ViewModel), security));
            Children.Add(new AnimalListPage(OpenCowListViewModel.CreateInstance(ViewModel), security));
            Children.Add(new AnimalListPage(OpenYoungCowListViewModel.CreateInstance(ViewModel), security));
            Children.Add(new AnimalListPage(CloseUpCowListViewModel.CreateInstance(ViewModel), security));
            Children.Add(new AnimalListPage(new MilkingCowListViewModel(ViewModel), security));
            Children.Add(new AnimalListPage(new DryCowListViewModel(ViewModel), security));
            Children.Add(new AnimalListPage(new YoungCowListViewModel(ViewModel), security));
            Children.Add(new AnimalListPage(new NotLinkedCowListViewModel(ViewModel), security));

            // Added last and without a permission check; its label is also last in
            // ChangeCurrentPage.
            RemovedAlertsListPage = new RemovedAlertsListPage(new RemovedAlertsListViewModel(ViewModel, null, null));
            Children.Add(RemovedAlertsListPage);

            // The counter gives toolbar priorities in insertion order. In demo mode: contact 1,
            // groups 2, sort 3, search 4, More 5. Otherwise: groups 1, sort 2, search 3, More 4.
            // The More item reads the counter without incrementing it.
            int order = 1;

            if (DemoState.DemoMode)
            {
                // Contact us toolbar button
                ToolbarItems.Add(new ToolbarItem
                (
                    Translations.Translations.ContactUs,
                    "ContactIcon.png",
                    () =>
                    {
                        // Navigation is pushed through the main thread dispatcher so the push
                        // happens on the UI thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(new DemoContactUsPage()).ConfigureAwait(true);
                        });
                    }, priority: order++
                ));
            }

            // toolbar for physical groups
            ToolbarItems.Add(new ToolbarItem
            (
                "Physical Groups",
                "cow_groups.png",
                () =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new GroupSelectionPage()).ConfigureAwait(true);
                    });
                },
                priority: order++
            ));

            // toolbar for sorting
            ToolbarItems.Add(new ToolbarItem
            (
                Translations.Translations.SortBy,
                "generic_sorting_2.png",
                SortLists, priority: order++
            ));

            // Animal search toolbar button
            ToolbarItems.Add(new ToolbarItem
            (
                Translations.Translations.Placeholder_SearchAnimalNumber,
                "search.png",
                NavigateToAnimalSearchPage, priority: order++
            ));

            // "More" menu
            ToolbarItems.Add(new ToolbarItem
            (
                "More",
                "menu_secondary.png",
                () =>
                {
                    // Opens a bottom sheet with two actions: a full data reload, or a jump to a
                    // chosen carousel page through ChangeCurrentPage.
                    var actionSheet = new ActionSheetConfig()
                        .SetTitle(Translations.Translations.MoreOption)
                        .SetUseBottomSheet(true)
                        .SetCancel(Translations.Translations.Cancel)
                        .Add(Translations.Translations.ReloadAllData, async () => await ReloadAllData().ConfigureAwait(true), "synchronize.png")
                        .Add(Translations.Translations.NavigateTo, ChangeCurrentPage, "bookmark.png");
                    UserDialogs.Instance.ActionSheet(actionSheet);
                }, order: ToolbarItemOrder.Secondary, priority: order
            ));

            // Each order command is run once here so the initial sort is applied to the animal
            // lists, the group alerts and the removed alerts.
            ViewModel.OrderPropertyChangedCommand.Execute().Subscribe(
                _ => { }, _ => { });
            // Order for GroupAlerts
            ViewModel.OrderGroupAlertsPropertyChangedCommand.Execute().Subscribe(
                _ => { }, _ => { });
            ViewModel.OrderRemovedAlertsPropertyChangedCommand.Execute().Subscribe(
                _ => { }, _ => { });

            _analyticsHelper.FinishedConstructor();
        }

        /// <summary>
        /// Opens a search list on a view model separate from the carousel's own.
        /// </summary>
        private async void NavigateToAnimalSearchPage()
        {
            // Navigation goes through the detail pane of MasterDetailHomePage; under any other
            // main page the search button does nothing.
            if (Application.Current.MainPage is not MasterDetailHomePage masterdetail) return;

            // A separate view model, sorted by animal number and not limited to the selected
            // groups, so sorting in the search list leaves this carousel's order untouched.
            var newModuleCollectionCarouselViewModel = new ModuleCollectionCarouselViewModel(null, null, excludeGroups: false)
            {
                OrderProperty = OrderColumn.AnimalNr
            };
            // Initialised before the page is pushed, and its order command runs only after the
            // push completes.
            newModuleCollectionCarouselViewModel.InitializeCommand.Execute().Subscribe(
                _ => { }, _ => { });

            await masterdetail.Detail.Navigation.PushAsync(
                new AnimalSearchListPage(
                    new AnimalListViewModel(newModuleCollectionCarouselViewModel), Security), true
            ).ConfigureAwait(true);

            newModuleCollectionCarouselViewModel.OrderPropertyChangedCommand.Execute().Subscribe(
                _ => { }, _ => { });
        }

        /// <summary>
        /// Selects the alert page named by a goal string. Unknown strings leave the current page
        /// unchanged, but the stack is still popped and the goal still cleared.
        /// </summary>
        private void HandlePendingGoal(string goal)
        {
            if (goal != null)
            {
                switch (goal)
                {
                    case "Heat":
                        CurrentPage = HeatAlertList;
                        break;
                    case "Health":
                        CurrentPage = HealthAlertList;
                        break;
                    case "GroupAlert":
                        CurrentPage = GroupAlertsListPage;
                        break;
                    case "TransitionAlert":
                        CurrentPage = TransitionAlertList;
                        break;
                }

                // Returns to the root of this navigation stack so that the carousel itself is the
                // page shown.
                if (Navigation.NavigationStack.Count > 0)
                {
                    Navigation.PopToRootAsync();
                }

                ((App)Application.Current).PendingGoalPageSubject.OnNext(null);
            }
        }

        /// <summary>
        /// Failures of the full sync go to ApiExceptionHandler instead of propagating into the
        /// action sheet callback.
        /// </summary>
        private static async Task ReloadAllData()
        {
            try
            {
                var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();
                // Awaiting the command's observable both runs the sync and waits for it to finish.
                await periodicWebserviceCall.FullSyncCommand.Execute();
            }
            catch (Exception ex)
            {
                ApiExceptionHandler.HandleException(ex);
            }
        }

        protected override async void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // Every swipe to another page triggers a background sync.
            await Locator.Current.GetService<IBackgroundSyncService>().Trigger();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Shows the current company's name as the title; with no current company the title
            // becomes null.
            Device.BeginInvokeOnMainThread(() =>
            {
                Title = Locator.Current.GetService<IAuthenticationService>().CurrentCompany?.Name;
            });

            // A new subscription is made on each appearance and disposed in OnDisappearing, so
            // only one is live at a time.
            _pendingGoalSubscription = ((App)Application.Current).PendingGoalPageSubject.Subscribe(HandlePendingGoal);

            _analyticsHelper.FinishedAppearing();
            await Locator.Current.GetService<IBackgroundSyncService>().Trigger();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _pendingGoalSubscription?.Dispose();
            _pendingGoalSubscription = null;

            _analyticsHelper.FinishedDisappearing();
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Picks the sort dialog by the identity of the page showing. A null alert field, caused by
        /// a missing permission, never equals the current page, so that case falls through to the
        /// animal sort.
        /// </summary>
        private async void SortLists()
        {
            if (CurrentPage == GroupAlertsListPage)
            {
                await SortListsGroupAlerts();
            }
            else if (CurrentPage == RemovedAlertsListPage)
            {
                await SortListsRemovedAlerts();
            }
            else
            {
                await SortListsAnimals();
            }
        }

        private async Task SortListsAnimals()
        {
            var orderProps = Enum.GetValues(typeof(OrderColumn)).Cast<OrderColumn>().ToList();
            // The name column is offered only when the SettingShowAnimalName setting is true; its
            // default is false.
            if (!_settingsService.GetSetting("SettingShowAnimalName", false))
            {
                var nameProp = orderProps.First(p => p == OrderColumn.Name);
                orderProps.Remove(nameProp);
            }

            // Descriptions stay index-aligned with orderProps, which is how the chosen text is
            // mapped back to a column.
            var props = orderProps.Select(arg => arg.GetDescription()).ToArray();

            // The returned text is the Cancel label or null when nothing is picked, and neither is
            // found in props.
            var value = await DisplayActionSheet(Translations.Translations.SortBy, Translations.Translations.Cancel, null, props).ConfigureAwait(false);

            // Example: if Name was removed from the list, every later column shifts down by one in
            // both lists alike, so props[i] still describes orderProps[i].
            if (Array.IndexOf(props, value) > -1)
            {
                ViewModel.OrderProperty = orderProps[Array.IndexOf(props, value)];
                // Persisted under this key so the chosen order can be kept beyond this page.
                _settingsService.SetSetting("OrderPropertyAnimals", ViewModel.OrderProperty);
                ViewModel.OrderPropertyChangedCommand.Execute().Subscribe(
                    _ => { }, _ => { });
            }
        }

        private async Task SortListsGroupAlerts()
        {
            var orderProps = Enum.GetValues(typeof(OrderColumnGroupAlerts)).Cast<OrderColumnGroupAlerts>().ToList();
            var props = orderProps.Select(arg => arg.GetDescription()).ToArray();
            // Works like the animal sort, except that every group-alert column is offered.
            var value = await DisplayActionSheet(Translations.Translations.SortBy, Translations.Translations.Cancel, null, props).ConfigureAwait(false);

            if (Array.IndexOf(props, value) > -1)
            {
                ViewModel.OrderGroupAlertsProperty = orderProps[Array.IndexOf(props, value)];
                _settingsService.SetSetting("OrderPropertyGroupAlerts", ViewModel.OrderGroupAlertsProperty);
                ViewModel.OrderGroupAlertsPropertyChangedCommand.Execute().Subscribe(
                    _ => { }, _ => { });
            }
        }

        private async Task SortListsRemovedAlerts()
        {
            var orderProps = Enum.GetValues(typeof(OrderColumnRemovedAlerts)).Cast<OrderColumnRemovedAlerts>().ToList();
            var props = orderProps.Select(arg => arg.GetDescription()).ToArray();
            // Works like the animal sort, except that every removed-alert column is offered.
            var value = await DisplayActionSheet(Translations.Translations.SortBy, Translations.Translations.Cancel, null, props).ConfigureAwait(false);

            if (Array.IndexOf(props, value) > -1)
            {
                ViewModel.OrderRemovedAlertsProperty = orderProps[Array.IndexOf(props, value)];
                _settingsService.SetSetting("OrderPropertyRemovedAlerts", ViewModel.OrderRemovedAlertsProperty);
                ViewModel.OrderRemovedAlertsPropertyChangedCommand.Execute().Subscribe(
                    _ => { }, _ => { });
            }
        }

        private async void ChangeCurrentPage()
        {
            // Labels are added under the same permission checks and in the same order as the
            // constructor's children, so a label's index equals its page's index.
            List<string> pages = new();

            if (Security.ContainsPermission(Permissions.KoeOverzichtTochtAttenties))
            {
                pages.Add(Translations.Translations.HeatAlerts);
            }

            if (Security.ContainsPermission(Permissions.KoeOverzichtGezondheidAttenties))
            {
                pages.Add(Translations.Translations.HealthAlerts);
            }

            if (Security.ContainsPermission(Permissions.VoedingTransitieAttenties))
            {
                pages.Add(Translations.Translations.TransitionAlerts);
            }

            if (Security.ContainsPermission(Permissions.VoedingGroepAttenties))
            {
                pages.Add(Translations.Translations.GroupAlerts);
            }

            if (Security.ContainsPermission(Permissions.Systeeminformatie))
            {
                pages.Add(Translations.Translations.NonSyncedCows);
            }

            pages.Add(Translations.Translations.AllCows);
            pages.Add(Translations.Translations.FreshCows);
            pages.Add(Translations.Translations.OpenCows);
            pages.Add(Translations.Translations.OpenYoungStock);
            pages.Add(Translations.Translations.CloseUp);
            pages.Add(Translations.Translations.MilkingCows);
            pages.Add(Translations.Translations.DryCows);
            pages.Add(Translations.Translations.YoungStock);
            pages.Add(Translations.Translations.NotLinked);
            pages.Add(Translations.Translations.RemovedAlerts);

            // Cancel or dismissal returns text that is not in the list, and the current page then
            // stays as it is.
            var value = await DisplayActionSheet(Translations.Translations.NavigateTo, Translations.Translations.Cancel, null, pages.ToArray()).ConfigureAwait(true);

            if (pages.IndexOf(value) > -1)
            {
                // Example: with only the Systeeminformatie permission, "All cows" is at index 1
                // and Children[1] is the AnimalListViewModel page.
                CurrentPage = Children[pages.IndexOf(value)];
            }
        }

        #endregion

        /// <summary>
        /// Disposes the shared view model only if it implements IDisposable; the pending-goal
        /// subscription is released in OnDisappearing, not here.
        /// </summary>
        public void Dispose()
        {
            (ViewModel as IDisposable)?.Dispose();
        }
    }
}
