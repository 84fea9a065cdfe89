/*
 * Loads the logged-in user's companies from the API into a keyed cache and shows them sorted by
 * name, filtered by a search box. The API call runs only if the user is already logged in; on
 * failure the user is logged out. Selecting a company shows a modal busy page and selects the
 * company through the authentication service. On success the main page is replaced with the home
 * page; on error the modal is popped. IsLoading and IsEmptyList only change once the first load
 * succeeds, so a failed load leaves IsLoading true.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Services;
using BradaRio.Views;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class CompanySelectionListViewModel : ReactiveObject
    {
        public static CompanySelectionListViewModel DesignInstance { get; set; }

        /// <summary>
        /// Keyed by PanId, so two companies with the same PanId end up as one entry, the later one
        /// replacing the earlier.
        /// </summary>
        private readonly SourceCache<Models.CompanyModel, string> _companiesSourceList;
        /// <summary>
        /// Filled by Bind in the constructor and updated on the main thread; the view reads it
        /// through Companies.
        /// </summary>
        private readonly ReadOnlyObservableCollection<Models.CompanyModel> _companies;

        [Reactive]
        public string Title { get; set; }

        public ReadOnlyObservableCollection<Models.CompanyModel> Companies => _companies;

        public ReactiveCommand<Models.CompanyModel, Unit> CompanySelectionCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> LogoutCommand { get; private set; }

        [Reactive]
        public string SearchCompanyQuery { get; set; }

        [Reactive] public bool IsEmptyList { get; set; }

        [Reactive] public bool IsLoading { get; set; }

        public CompanySelectionListViewModel()
        {
            Title = Translations.Translations.CompanyList;
            this.Log().Debug("Constructing new CompanySelectionListViewModel");

            var authService = Locator.Current.GetService<IAuthenticationService>();
            var authorisationService = Locator.Current.GetService<IAuthorizationService>();
            var physicalGroupsService = Locator.Current.GetService<PhysicalGroupsService>();
            var api = Locator.Current.GetService<IBradaRioApiServiceFactory>();

            IsEmptyList = false;
            IsLoading = true;

            // Throttling means that typing "abc" quickly rebuilds the filter once, 250 ms after
            // the last keystroke, instead of three times.
            var companyPredicateChanged = this.WhenValueChanged(model => model.SearchCompanyQuery)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .Select(CreateSearchCompanyPredicate);

            _companiesSourceList = new SourceCache<Models.CompanyModel, string>(c => c.PanId);

            // Each new predicate re-filters every cached company, then the result is sorted by
            // Name and pushed to _companies on the UI scheduler.
            _companiesSourceList.Connect()
                .Filter(companyPredicateChanged)
                .Sort(SortExpressionComparer<Models.CompanyModel>.Ascending(c => c.Name))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _companies)
                .DisposeMany()
                .Subscribe();

            CompanySelectionCommand = ReactiveCommand.CreateFromTask<Models.CompanyModel>(async company =>
            {
                // The busy page is pushed without awaiting, so the selection may start before the
                // modal has appeared.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.Navigation.PushModalAsync(
                        new ActivityIndicatorPage(), true);
                });

                try
                {
                    // Set before the company is selected, so the home page built afterwards starts
                    // with every physical group selected.
                    physicalGroupsService.IsAllSelected = true;

                    await authService.SelectCompany(company).ConfigureAwait(false);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new MasterDetailHomePage(authorisationService);
                    });
                }
                catch (Exception ex)
                {
                    this.Log().Warn(ex, "Error during initial loading of data");
                    // Only the busy page is removed, so the user stays on the list and can try
                    // another company.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.Navigation.PopModalAsync(true);
                    });
                }
            });

            LogoutCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await authService.Logout(true).ConfigureAwait(false);
            });

            // Without a logged-in user nothing is requested, so IsLoading stays true and the list
            // stays empty.
            if (authService.IsLoggedIn)
            {
                Observable.FromAsync(async () =>
                    {
                        var apiInstance = await api.GetInstance();
                        var companiesPage = await apiInstance.GetCompanies();

                        return companiesPage;
                    })
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(companiesPage =>
                    {
                        this.Log().Debug($"Received {companiesPage.Companies.Count} companies");

                        // Clearing and adding inside one Edit sends a single change set, so the
                        // bound list is replaced in one step and never shows a half-filled state.
                        _companiesSourceList.Edit(innerList =>
                        {
                            innerList.Clear();
                            innerList.AddOrUpdate(companiesPage.Companies);
                        });

                        IsLoading = false;
                        // Tested on the unfiltered result, so a search that matches nothing does
                        // not set IsEmptyList.
                        IsEmptyList = companiesPage.Companies.Count == 0;
                    }, exception =>
                    {
                        authService.Logout(true);
                        this.Log().Debug($"GetCompanies is faulted. Exception = {exception}");
                    });
            }
        }

        /// <summary>
        /// An empty or whitespace query matches every company. Otherwise both sides are lowercased
        /// before Contains, so "FARM" matches a company named "Big Farm".
        /// </summary>
        private Func<Models.CompanyModel, bool> CreateSearchCompanyPredicate(string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                return (model) => true;
            }

            var searchTermLower = searchTerm.ToLower();

            return (model) => model.Name.ToLower().Contains(searchTermLower);
        }

        [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
        private void LoadCompanies(Models.CompaniesListModel companiesPage)
        {
            this.Log().Debug($"Received {companiesPage.Companies.Count} companies");

            _companiesSourceList.Edit(innerList =>
            {
                innerList.Clear();
                innerList.AddOrUpdate(companiesPage.Companies);
            });

            IsLoading = false;
            IsEmptyList = companiesPage.Companies.Count == 0;
        }
    }
}
