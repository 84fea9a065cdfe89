/*
 * Loads every animal from the local database into a keyed cache and exposes a filtered, sorted,
 * bindable list for choosing a cow to link. Each change to SearchTerm rebuilds the filter
 * predicate after a 250 ms pause. The same signal re-sorts the list: exact matches on the
 * displayed number or name come first, then the rest by number or by name, depending on the
 * ShowAnimalName setting. Every change to the bound list updates IsEmptyList and a title that
 * shows the count.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    public class LinkingSelectCowViewModel : ReactiveObject
    {
        /// <summary>
        /// The cache is keyed by animal Id, so AddOrUpdate replaces an existing entry instead of
        /// adding a duplicate.
        /// </summary>
        private readonly SourceCache<CowToShow, int> _cowsListSourceList;
        private readonly ReadOnlyObservableCollection<CowToShow> _cowsList;

        public LinkingSelectCowViewModel()
        {
            Title = Translations.Translations.LinkingCow;
            Icon = "List.png";

            SearchTerm = string.Empty;

            SettingsService settingsService = Locator.Current.GetService<SettingsService>();
            // This is read once before the pipeline is built. GetAnimalSortField and
            // ModelToCowToShow both use it during construction, so changing ShowAnimalName later
            // leaves the existing rows and sort key as they are.
            ShowAnimalName = settingsService.GetSetting("SettingShowAnimalName", false);

            // The current empty term is emitted too, so after the throttle the filter starts with
            // a predicate that passes everything.
            var searchFilter = this
                              .WhenValueChanged(model => model.SearchTerm)
                              .Throttle(TimeSpan.FromMilliseconds(250))
                              .Select(CreateSearchCowPredicate);

            _cowsListSourceList = new SourceCache<CowToShow, int>(c => c.Id);

            // The list re-sorts each time the filter changes. The first key reads SearchTerm at
            // compare time, and true sorts before false when descending, so with names shown the
            // term "Bella" puts "Bella" ahead of "Anabella".
            _cowsListSourceList
               .Connect()
               .Filter(searchFilter)
               .Sort(SortExpressionComparer<CowToShow>.Descending(cow => cow.AnimalNrOrName == SearchTerm)
                                                      .ThenByAscending(GetAnimalSortField()),
                     searchFilter.Select(_ => Unit.Default))
               .ObserveOn(RxApp.MainThreadScheduler)
               .Bind(out _cowsList)
               .DisposeMany()
               .Subscribe();

            ((INotifyCollectionChanged)CowsList).CollectionChanged += HandleCowsListChanged;

            // This runs after the pipeline is subscribed, so the loaded cows flow through the
            // filter and sort into CowsList.
            GetAllLinkableCows();
        }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Icon { get; set; }

        [Reactive]
        public string SearchTerm { get; set; }

        public ReadOnlyObservableCollection<CowToShow> CowsList => _cowsList;

        [Reactive]
        public bool IsEmptyList { get; set; }

        [Reactive]
        public bool IsRefreshing { get; set; }

        public bool ShowAnimalName { get; set; }
        public bool ShowAnimalNr => !ShowAnimalName;

        public class CowToShow : ReactiveObject
        {
            public int Id { get; set; }
            public int? AnimalNr { get; set; }
            public string MacAddress { get; set; }
            public string RegNr { get; set; }
            public string AnimalNrOrName { get; set; }
        }

        private Func<CowToShow, IComparable> GetAnimalSortField()
        {
            if (ShowAnimalNr)
            {
                // Sorting by the numeric AnimalNr puts 9 before 10, whereas ordering the displayed
                // text would put "10" first.
                return cow => cow.AnimalNr;
            }
            else
            {
                return cow => cow.AnimalNrOrName;
            }
        }

        private CowToShow ModelToCowToShow(AnimalModel animal)
        {
            // AnimalNrOrName holds the name, or an empty string when the animal has none, if names
            // are shown; otherwise it holds the number as text. Both search and exact-match
            // sorting use this value.
            return new CowToShow
            {
                Id = animal.Id,
                AnimalNr = animal.AnimalNr,
                AnimalNrOrName = ShowAnimalName ? (animal.Name ?? "") : animal.AnimalNr.ToString(),
                MacAddress = animal.DeviceId,
                RegNr = animal.RegistrationNr
            };
        }
       
        
        /// <summary>
        /// The whole cache is replaced in a single edit, so subscribers receive one change set
        /// rather than a clear followed by adds.
        /// </summary>
        private void GetAllLinkableCows()
        {
            // ReSharper disable once L4S036 (.ToList() not detected)
            var cowsToShow = Database.Connection.Table<AnimalModel>()
                                     .Select(ModelToCowToShow)
                                     .ToList();

            _cowsListSourceList.Edit(innerList =>
            {
                innerList.Clear();
                innerList.AddOrUpdate(cowsToShow);
            });
        }

        private Func<CowToShow, bool> CreateSearchCowPredicate(string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                return model => true;
            }

            // Matching uses case-sensitive substrings of the shown number or name, the device id
            // or the registration number. A null device id or registration number simply counts as
            // no match.
            return model => model.AnimalNrOrName.Contains(searchTerm) 
                            || model.MacAddress?.Contains(searchTerm) == true  
                            || model.RegNr?.Contains(searchTerm) == true;
        }

        private void HandleCowsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This runs on every change to the bound list. For example, 3 cows left after
            // filtering gives a title of the LinkingCow text followed by "(3)".
            IsEmptyList = CowsList.Count == 0;
            Title = $"{Translations.Translations.LinkingCow} ({CowsList.Count})";
        }
    }
}
