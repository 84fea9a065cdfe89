/*
 * Builds the side menu of the master-detail home page from the user's current permissions and the
 * demo mode, and runs the navigation that each entry triggers. The constructor fills an observable
 * list bound to MenuList and rebuilds it on the main thread whenever the authorization service
 * reports a security change. Selecting a row invokes that row's Handler. Most handlers close the
 * menu, pop the detail stack to its root, re-check the permission and push the target page. While
 * the page is visible it also listens to the app's pending-goal subject and routes a "Device" goal
 * to the device list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Demo;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Permissions = BradaRio.Enums.Permissions;

namespace BradaRio.Views
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Source of CurrentSecurity; it is also passed on to AboutPage and DeviceListPage.
        /// </summary>
        private readonly Services.IAuthorizationService _authorizationService;
        /// <summary>
        /// Set only between OnAppearing and OnDisappearing; it is null while the page is hidden or
        /// when Application.Current is not an App.
        /// </summary>
        private IDisposable _pendingGoalSubscripiton;

        /// <summary>
        /// A single list instance, bound once to MenuList; UpdateMenuItems and ToggleInputMenu edit
        /// it in place so the list view sees each change.
        /// </summary>
        private readonly ObservableCollection<MenuPageItem> _masterPageItems;
        /// <summary>
        /// Whether the indented Linking and Delinking rows are shown under Input; only
        /// ToggleInputMenu flips it, and UpdateMenuItems reads it so that a rebuild keeps the
        /// expanded state.
        /// </summary>
        private bool _showInputItems;
        /// <summary>
        /// Permission snapshot used both to build the menu and to guard each handler; it is
        /// refreshed on every security change.
        /// </summary>
        private SecurityPageModel _security;

        public MenuViewModel ViewModel { get; set; }

        public MenuPage(Services.IAuthorizationService authorizationService)
        {
            _authorizationService = authorizationService;

            _masterPageItems = new ObservableCollection<MenuPageItem>();

            // The view model is the binding context; SwitchCompany and Logout run its commands.
            ViewModel = new MenuViewModel();
            BindingContext = ViewModel;

            InitializeComponent();

            // Must be read before the first UpdateMenuItems call below, which dereferences
            // _security.
            _security = _authorizationService.CurrentSecurity;

            _authorizationService.OnSecurityChanged += (sender, args) =>
            {
                // The rebuild edits the collection bound to MenuList, so it is marshalled to the
                // main thread whatever thread raised the event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _security = _authorizationService.CurrentSecurity;
                    UpdateMenuItems();
                });
            };

            // The list is filled before it is assigned as ItemsSource.
            UpdateMenuItems();
            MenuList.ItemsSource = _masterPageItems;
            MenuList.ItemSelected += OnMenuItemSelected;
        }

        private void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MenuPageItem item)
            {
                item.Handler();
            }

            // Clearing the selection lets the same row be tapped again; the clear raises
            // ItemSelected with a null item, which the type check above ignores.
            MenuList.SelectedItem = null;
        }

        private void UpdateMenuItems()
        {
            // Rebuilds from scratch; the order of the Add calls below is the order shown in the
            // menu.
            _masterPageItems.Clear();

            // Input is listed if either of the two permissions is held, since it only groups the
            // two rows that follow it.
            if (_security.ContainsOneOfPermission(Permissions.Koppelen, Permissions.Ontkoppelen))
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.Input,
                    Icon = "input.png",
                    Handler = ToggleInputMenu
                });
            }

            // Linking and Delinking are added here only when the group is already expanded, for
            // example on a security change after the user opened Input.
            if (_showInputItems && _security.ContainsPermission(Permissions.Koppelen))
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.Linking,
                    Handler = NavigateToLinkingPage,
                    Indented = true
                });
            }

            if (_showInputItems && _security.ContainsPermission(Permissions.Ontkoppelen))
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.Delinking,
                    Handler = NavigateToDelinkingPage,
                    Indented = true
                });
            }

            if (_security.ContainsPermission(Permissions.VoedingGroepsoverzicht))
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.ModuleName_Nutrition,
                    Icon = "nutrition.png",
                    Handler = NavigateToGroupNutritionListPage
                });
            }

            if (_security.ContainsPermission(Permissions.VoedingGedragRondomGebeurtenis))
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.BehavioursAroundEvent,
                    Icon = "nutrition.png",
                    Handler = NavigateToBehavioursAroundEvent
                });
            }

            if (_security.ContainsPermission(Permissions.Systeeminformatie))
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.SystemStatus,
                    Icon = "system_info.png",
                    Handler = NavigateToDeviceListPage
                });
            }

            // In demo mode FindMyCow is always listed; otherwise it needs the FindMyCow permission
            // and the Android platform.
            if (DemoState.DemoMode || (_security.ContainsPermission(Permissions.FindMyCow) && Device.RuntimePlatform == Xamarin.Forms.Device.Android))
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.FindMyCow,
                    Icon = "FmC.png",
                    Handler = NavigateToFindMyCowPage
                });
            }

            // Demo mode swaps Settings, About and SwitchCompany for ContactUs and RequestQuote;
            // NeedHelp and Logout are listed in both modes.
            if (!DemoState.DemoMode)
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.Settings,
                    Icon = "Settings.png",
                    Handler = NavigateToSettingsPage
                });
            }

            if (!DemoState.DemoMode)
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.About,
                    Icon = "Info.png",
                    Handler = NavigateToAboutPage
                });
            }

            if (DemoState.DemoMode)
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.ContactUs,
                    Icon = "Info.png",
                    Handler = NavigateToContactUsPage
                });

                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.RequestQuote,
                    Icon = "shoppingcart.png",
                    Handler = OpenRequestQuoteWebsite
                });
            }

            _masterPageItems.Add(new MenuPageItem
            {
                Title = Translations.Translations.NeedHelp,
                Icon = "support.png",
                Handler = OpenNeedHelpWebsite
            });

            if (!DemoState.DemoMode)
            {
                _masterPageItems.Add(new MenuPageItem
                {
                    Title = Translations.Translations.SwitchCompany,
                    Icon = "Swap.png",
                    Handler = SwitchCompany
                });
            }

            _masterPageItems.Add(new MenuPageItem
            {
                Title = Translations.Translations.Logout,
                Icon = "logout.png",
                Handler = Logout
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing here and disposing in OnDisappearing means goals are handled only while
            // this page is shown.
            var app = Application.Current as App;
            // Each value pushed to the subject is mapped through HandlePendingGoal; the Unit
            // results are discarded by the empty Subscribe.
            _pendingGoalSubscripiton = app == null
                ? null
                : app.PendingGoalPageSubject
                    .SelectMany(goal => HandlePendingGoal(goal))
                    .Subscribe();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _pendingGoalSubscripiton?.Dispose();
            _pendingGoalSubscripiton = null;
        }

        /// <summary>
        /// Both navigation helpers cast MainPage to MasterDetailHomePage and act on its Detail
        /// navigation stack; the cast throws if MainPage is any other type.
        /// </summary>
        private async Task PopToRootAsync()
        {
            await ((MasterDetailHomePage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync().ConfigureAwait(true);
        }

        private async Task NavigateToPageAnimated(Page dest)
        {
            await ((MasterDetailHomePage)Application.Current.MainPage).Detail.Navigation.PushAsync(dest, true).ConfigureAwait(true);
        }

        /// <summary>
        /// A null goal does nothing, so pushing null back onto the subject clears a goal. Any
        /// non-null goal pops the detail stack; only "Device" also opens the device list and then
        /// clears the goal.
        /// </summary>
        private async Task<Unit> HandlePendingGoal(string goal)
        {
            if (goal != null)
            {
                await PopToRootAsync().ConfigureAwait(true);

                if (goal == "Device")
                {
                    // NavigateToDeviceListPage is async void and is not awaited, so the goal is
                    // cleared before the device list finishes loading.
                    NavigateToDeviceListPage();
                    ((App)Application.Current).PendingGoalPageSubject.OnNext(null);
                }
            }

            return Unit.Default;
        }

        /// <summary>
        /// Edits the list in place instead of calling UpdateMenuItems: it inserts the child rows
        /// right after Input when expanding and removes them when collapsing.
        /// </summary>
        private void ToggleInputMenu()
        {
            if (!_showInputItems)
            {
                // Rows are found by their translated title, so this depends on titles being unique
                // in the list.
                MenuPageItem inputItem = _masterPageItems.FirstOrDefault(item => item.Title == Translations.Translations.Input);
                if (inputItem != null)
                {
                    // Example: with Input at index 0 and both permissions, Linking goes to 1,
                    // inputIndex becomes 2 and Delinking goes to 2; with only Ontkoppelen,
                    // Delinking goes to 1.
                    int inputIndex = _masterPageItems.IndexOf(inputItem) + 1;

                    if (_security.ContainsPermission(Permissions.Koppelen))
                    {
                        _masterPageItems.Insert(inputIndex, new MenuPageItem
                        {
                            Title = Translations.Translations.Linking,
                            Handler = NavigateToLinkingPage,
                            Indented = true
                        });
                        inputIndex++;
                    }
                    if (_security.ContainsPermission(Permissions.Ontkoppelen))
                    {
                        _masterPageItems.Insert(inputIndex, new MenuPageItem
                        {
                            Title = Translations.Translations.Delinking,
                            Handler = NavigateToDelinkingPage,
                            Indented = true
                        });
                    }
                }
            }
            else
            {
                // Each removal is guarded, so collapsing also works when only one of the two rows
                // was shown.
                MenuPageItem linkingItem = _masterPageItems.FirstOrDefault(item => item.Title == Translations.Translations.Linking);
                if (linkingItem != null)
                {
                    _masterPageItems.Remove(linkingItem);
                }

                MenuPageItem delinkingItem = _masterPageItems.FirstOrDefault(item => item.Title == Translations.Translations.Delinking);
                if (delinkingItem != null)
                {
                    _masterPageItems.Remove(delinkingItem);
                }
            }

            // The flag flips even if Input was not found, and UpdateMenuItems uses the new state
            // on the next rebuild.
            _showInputItems = !_showInputItems;
        }

        private async void OpenNeedHelpWebsite()
        {
            string language;
            // Maps the current language name to a query suffix; any language other than the two
            // named falls back to the English suffix.
            switch (Translations.Translations.ThisLanguage)
            {
                case "Nederlands": language = "?language=nl_NL"; break;
                case "Deutsch": language = "?language=de"; break;
                default: language = "?language=en_US"; break;
            }

            await Browser.OpenAsync("https://support.herdapp.example/s/topic/0TO1r000000rApiGAE" + language, BrowserLaunchMode.SystemPreferred);
        }

        private async void OpenRequestQuoteWebsite()
        {
            string url;
            // Same language mapping as OpenNeedHelpWebsite, but each language selects a whole
            // address.
            switch (Translations.Translations.ThisLanguage)
            {
                case "Nederlands": url = "https://quote.herdapp.example/nl"; break;
                case "Deutsch": url = "https://quote.herdapp.example/de"; break;
                default: url = "https://quote.herdapp.example/en"; break;
            }

            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Closing the menu and popping to root first means each destination is pushed onto a stack
        /// that holds only the root page, rather than on top of earlier pages.
        /// </summary>
        private async void NavigateToAboutPage()
        {
            ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
            await PopToRootAsync().ConfigureAwait(true);
            await NavigateToPageAnimated(new AboutPage(_authorizationService)).ConfigureAwait(true);
        }

        private async void NavigateToContactUsPage()
        {
            ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
            await PopToRootAsync().ConfigureAwait(true);
            await NavigateToPageAnimated(new DemoContactUsPage()).ConfigureAwait(true);
        }

        /// <summary>
        /// Demo mode pushes a local demo page. Otherwise, with the permission, the native FindMyCow
        /// screen is opened through the INativeNavigation service from the Splat locator, and no
        /// page is pushed.
        /// </summary>
        private async void NavigateToFindMyCowPage()
        {
            if (DemoState.DemoMode)
            {
                ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
                await PopToRootAsync().ConfigureAwait(true);
                await NavigateToPageAnimated(new DemoFindMyCowPage()).ConfigureAwait(true);
                return;
            }

            if (_security.ContainsPermission(Permissions.FindMyCow))
            {
                ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
                await PopToRootAsync().ConfigureAwait(true);
                Splat.DependencyResolverMixins.GetService<INativeNavigation>(Splat.Locator.Current).OpenFindMyCow();
            }
        }

        /// <summary>
        /// Navigates to the Device List Page and starts a background thread to refresh the data in the DeviceListViewModel.
        /// </summary>
        private async void NavigateToDeviceListPage()
        {
            if (_security.ContainsPermission(Permissions.Systeeminformatie))
            {
                ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
                await PopToRootAsync().ConfigureAwait(true);

                var navigation = ((MasterDetailHomePage)Application.Current.MainPage).Detail.Navigation;
                // A modal busy page covers the sync and the view model construction; it is popped
                // again before the list is pushed.
                await navigation.PushModalAsync(new ActivityIndicatorPage(), true).ConfigureAwait(true);

                // Start the incremental webservice update and refresh the DeviceListViewModel.
                try
                {
                    var service = Splat.DependencyResolverMixins.GetService<PeriodicWebserviceCall>(Splat.Locator.Current);
                    // CanExecute is read once; if it is false the sync is skipped, not waited for.
                    bool canIncrementalSync = await service.IncrementalSyncCommand.CanExecute.FirstAsync();
                    if (canIncrementalSync)
                    {
                        await service.IncrementalSyncCommand.Execute();
                    }
                }
                catch
                {
                    // Update failed. Continuing without success.
                }

                DeviceListViewModel vm = null;
                // The view model is built on a pool thread so the UI thread stays free while the
                // busy page shows; ConfigureAwait(true) resumes on the captured context for the
                // page creation.
                await Task.Run(() => vm = new DeviceListViewModel(null, null)).ConfigureAwait(true);

                DeviceListPage devPage = new DeviceListPage(vm, _authorizationService);

                // Pops only when a modal is still on the stack.
                if (navigation.ModalStack.Count > 0)
                {
                    await navigation.PopModalAsync(true).ConfigureAwait(true);
                }

                await NavigateToPageAnimated(devPage).ConfigureAwait(true);
            }
        }

        private async void NavigateToSettingsPage()
        {
            ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
            await PopToRootAsync().ConfigureAwait(true);
            // The settings page comes from a factory and is awaited, unlike the other
            // destinations, which are constructed directly.
            ContentPage settingsPage = await SettingsPageFactory.Current.GetSettingsPage().ConfigureAwait(true);
            await NavigateToPageAnimated(settingsPage).ConfigureAwait(true);
        }

        private async void NavigateToGroupNutritionListPage()
        {
            if (_security.ContainsPermission(Permissions.VoedingGroepsoverzicht))
            {
                ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
                await PopToRootAsync().ConfigureAwait(true);
                await NavigateToPageAnimated(new GroupNutritionListPage()).ConfigureAwait(true);
            }
        }

        private async void NavigateToDelinkingPage()
        {
            if (_security.ContainsPermission(Permissions.Ontkoppelen))
            {
                ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
                await PopToRootAsync().ConfigureAwait(true);

                // Demo mode shows an explanation page instead of the cow selection flow.
                if (DemoState.DemoMode)
                {
                    await NavigateToPageAnimated(new DemoDelinkingExplanationPage()).ConfigureAwait(true);
                    return;
                }

                // LoadPageAnalyzed.Load receives one factory for the view model and another for
                // the page built from that view model.
                var delinkingSelectCowPage = LoadPageAnalyzed.Load<DelinkingSelectCowViewModel, DelinkingSelectCowPage>(
                    () => { return new DelinkingSelectCowViewModel(); },
                    (vm) => { return new DelinkingSelectCowPage(vm); }
                    );
                await NavigateToPageAnimated(delinkingSelectCowPage).ConfigureAwait(true);
            }
        }

        private async void NavigateToLinkingPage()
        {
            if (_security.ContainsPermission(Permissions.Koppelen))
            {
                ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
                await PopToRootAsync().ConfigureAwait(true);

                if (DemoState.DemoMode)
                {
                    await NavigateToPageAnimated(new DemoLinkingExplanationPage()).ConfigureAwait(true);
                    return;
                }

                var linkingSelectCowPage = LoadPageAnalyzed.Load<LinkingSelectCowViewModel, LinkingSelectCowPage>(
                    () => { return new LinkingSelectCowViewModel(); },
                    (vm) => { return new LinkingSelectCowPage(vm); }
                    );
                await NavigateToPageAnimated(linkingSelectCowPage).ConfigureAwait(true);
            }
        }

        private async void NavigateToBehavioursAroundEvent()
        {
            if (_security.ContainsPermission(Permissions.VoedingGedragRondomGebeurtenis))
            {
                ((MasterDetailHomePage)Application.Current.MainPage).IsPresented = false;
                await PopToRootAsync().ConfigureAwait(true);
                await NavigateToPageAnimated(new BehaviourAroundEventChartCollectionPage()).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// The command's result is ignored, and its errors are swallowed by the empty error
        /// handler.
        /// </summary>
        private void SwitchCompany()
        {
            ViewModel.ChangeSelectedCompany
                .Execute()
                .Subscribe(
                    _ => { },
                    _ => { }
                    );
        }

        private async void Logout()
        {
            // The logout command runs only when the user confirms with Yes.
            bool doLogout = await DisplayAlert(Translations.Translations.ConfirmLogout, Translations.Translations.ConfirmLogoutMessage, Translations.Translations.Yes, Translations.Translations.No).ConfigureAwait(false);

            if (doLogout)
            {
                ViewModel.LogoutCommand
                    .Execute()
                    .Subscribe(
                        _ => { },
                        _ => { }
                        );
            }
        }

        /// <summary>
        /// One menu row; Handler is invoked on selection, and Indented marks the child rows of
        /// Input.
        /// </summary>
        public class MenuPageItem
        {
            /// <summary>
            /// Also serves as the key ToggleInputMenu uses to find rows.
            /// </summary>
            public string Title { get; set; }

            public string Icon { get; set; }

            public Action Handler { get; set; }

            public bool Indented { get; set; }
        }
    }
}
