/*
 * Boots the shared services, shows a loading page, and waits until the authentication and
 * authorization services both report loaded. It then wires their company, login and logout events
 * so that each one replaces the root page on the main thread. It also picks the first real page
 * from the stored login state. When a company is selected, at startup or later, an incremental
 * sync runs; a web error or a cancelled request shows a no-internet toast instead of stopping
 * startup. The chosen page and the startup time are sent to analytics, and Dispose releases the
 * root page if it is disposable.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using BradaRio.Services;
using Xamarin.Forms;
using System.Reactive;
using System.Diagnostics;
using Acr.UserDialogs;
using BradaRio.Translations;
using BradaRio.Views;
using BradaRio.Utilities;
using ReactiveUI.Fody.Helpers;
using Splat;
using ReactiveUI;
using BradaRio.Models;

namespace BradaRio
{
    public partial class App : Application, IEnableLogger, IDisposable
    {
        /// <summary>
        /// Resolved from the Splat locator in the constructor, only after
        /// BaseSystem.Instance.Init() has run; their IsLoadedTask values gate all event wiring
        /// below.
        /// </summary>
        readonly IAuthenticationService _authenticationService;
        readonly IAuthorizationService _authorizationService;

        public const string NotificationActionKey = "notificationActionKey";
        public const string NotificationActionHeat = "Heat";
        public const string NotificationActionHealth = "Health";
        public const string NotificationActionDevice = "Device";
        public const string NotificationActionGroupAlert = "GroupAlert";
        public const string NotificationActionTransitionAlert = "TransitionAlert";
        /// <summary>
        /// Evaluates to 1800 (30 times 60).
        /// </summary>
        public const long MINIMUM_BACKGROUND_FETCH_INTERVAL = 30 * 60;

        [Reactive] string username { get; set; }
        [Reactive] string password { get; set; }
        [Reactive] CompanyModel selectedCompany { get; set; }
        public ReactiveCommand<string, Unit> ForceCurrentPage { get; set; }
        private ReactiveCommand<Unit, Unit> LoadHomePage { get; set; }
        private ReactiveCommand<CompanyModel, Unit> LoadDataAndNavigateToHomePage { get; set; }
        /// <summary>
        /// Starts with null, so each new subscriber first gets null and then the most recent goal
        /// that ForceCurrentPage pushed.
        /// </summary>
        public BehaviorSubject<string> PendingGoalPageSubject { get; private set; } = new BehaviorSubject<string>(null!);


        public App()
        {
            // Times the span from construction until the startup page is chosen, including any
            // sync awaited on the way; the result is reported to analytics at the end of the
            // pipeline.
            var sw = Stopwatch.StartNew();

            BaseSystem.Instance.Init();

            _authenticationService = Locator.Current.GetService<IAuthenticationService>();
            _authorizationService = Locator.Current.GetService<IAuthorizationService>();

            InitializeComponent();

            // Show loading page while we do network calls on the start of the app to verify credentials
            MainPage = new ActivityIndicatorPage() { Text = Translations.Translations.DataIsLoading };

            // Null goals are dropped here, so the subject only holds null as its initial value.
            ForceCurrentPage = ReactiveCommand.Create<string>((string goal) =>
            {
                if (goal != null)
                {
                    PendingGoalPageSubject.OnNext(goal);
                }
            });

            // Check security settings after authorization service fully loaded
            Task.WhenAll(_authenticationService.IsLoadedTask, _authorizationService.IsLoadedTask).ToObservable().SelectMany(async (task) =>
            {
                // Setup event handlers after authorization service is fully loaded

                _authenticationService.OnDeselectedCompany += (sender, args) =>
                {
                    // Go to the company selection list page
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage = new NavigationPage(new CompanySelectionListPage());
                    });
                };

                // The sync is awaited before the home page is built, so the home page appears once
                // the sync ends or fails with one of the two caught exceptions.
                _authenticationService.OnSelectedCompany += async (sender, args) =>
                {
                    var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();
                    try
                    {
                        // Reads only the current CanExecute value; if the command is busy or
                        // disabled, the sync is skipped rather than queued.
                        bool canExecute = await periodicWebserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync();
                        if (canExecute)
                        {
                            await periodicWebserviceCall.IncrementalSyncCommand.Execute();
                        }
                    }
                    catch (System.Net.WebException)
                    {
                        ToastUtilities.ShowNoInternetWarning(UserDialogs.Instance);
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        ToastUtilities.ShowNoInternetWarning(UserDialogs.Instance);
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage = new MasterDetailHomePage(_authorizationService);
                    });
                };

                _authenticationService.OnLoggedOut += (sender, args) =>
                {
                    // Log the user out and go to the login page
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage = new NavigationPage(new LoginPage());
                    });
                };

                _authenticationService.OnLoggedIn += (sender, args) =>
                {
                    // Runs on the main thread because StartDemo pushes onto the current root
                    // page's navigation stack.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        bool isRegularUser = await _authenticationService.IsRegularUser();

                        if (Demo.DemoState.DemoMode)
                        {
                            StartDemo(isRegularUser);
                        }
                        else
                        {
                            MainPage = new NavigationPage(new CompanySelectionListPage());
                        }
                    });
                };


                // Records which page startup chose, for the analytics event; every branch below
                // sets it.
                string target = string.Empty;
                // If we have a selected company verify its credentials
                if (_authenticationService.IsCompanySelected)
                {
                    // Start first update if we don't have any security
                    if (_authorizationService.CurrentSecurity == null)
                    {
                        // With no security data yet, the sync is awaited so the home page is built
                        // after it arrives or after the no-internet toast.
                        try
                        {
                            var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();
                            bool canExecute = await periodicWebserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync();
                            if (canExecute)
                            {
                                await periodicWebserviceCall.IncrementalSyncCommand.Execute();
                            }
                        }
                        catch (System.Net.WebException)
                        {
                            ToastUtilities.ShowNoInternetWarning(UserDialogs.Instance);
                        }
                        catch (System.Threading.Tasks.TaskCanceledException)
                        {
                            ToastUtilities.ShowNoInternetWarning(UserDialogs.Instance);
                        }
                    }
                    else
                    {
                        // Security data already exists, so the sync is started without awaiting it
                        // and the home page appears at once.
                        var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();
                        bool canExecute = await periodicWebserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync();
                        if (canExecute)
                        {
                            // The empty error handler keeps a failed sync from raising through the
                            // subscription, since an Rx subscription without one rethrows the
                            // error.
                            periodicWebserviceCall.IncrementalSyncCommand.Execute().Subscribe(unit =>
                            {
                            }, e =>
                            {
                            });
                        }
                    }

                    // Marshalled to the main thread because this code runs on whatever thread the
                    // awaited tasks resumed on.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage = new MasterDetailHomePage(_authorizationService);
                    });

                    target = "MasterDetailHomePage";
                }
                // If we have only logged in go to the company chooser
                else if (_authenticationService.IsLoggedIn)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage = new NavigationPage(new CompanySelectionListPage());
                    });

                    target = "CompanySelectionListPage";
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage = new NavigationPage(new LoginPage());
                    });

                    target = "LoginPage";
                }

                sw.Stop();
                // The elapsed time is taken after any awaited sync, so in the no-security case it
                // includes the network round trip.
                Locator.Current.GetService<IAnalyticsService>().Track("LOAD App", ("Target", target), ("LoadingTime", $"{sw.ElapsedMilliseconds}"));

                // Returning Unit gives SelectMany a value; the trailing Subscribe is what starts
                // the pipeline, and without it none of the handlers would be attached.
                return Unit.Default;
            }).Subscribe();
        }


        /// <summary>
        /// Called from the OnLoggedIn handler on the main thread. Users who already entered demo
        /// details (the setting defaults to false), or regular users, go to the welcome page;
        /// others enter their details first.
        /// </summary>
        void StartDemo(bool isRegularUser)
        {
            var settingsService = Locator.Current.GetService<SettingsService>();
            var hasDetailsEntered = settingsService.GetSetting("SettingDemoUserHasDetailsEntered", false);

            if (hasDetailsEntered || isRegularUser)
            {
                // The push is not awaited, so StartDemo returns before the navigation finishes;
                // the root page must support navigation for the push to work.
                Current.MainPage.Navigation.PushAsync(new DemoWelcomePage(), true).ConfigureAwait(true);
            }
            else
            {
                Current.MainPage.Navigation.PushAsync(new global::Views.DemoEnterUserDetails(), true).ConfigureAwait(true);

            }
        }

        /// <summary>
        /// Releases only the current root page, and only if it implements IDisposable; earlier root
        /// pages replaced by the event handlers are not tracked here.
        /// </summary>
        public void Dispose()
        {
            if (MainPage is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
