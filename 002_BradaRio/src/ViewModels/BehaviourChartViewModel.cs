/*
 * Shows an animal's behaviour over the last 30 days in a chart, loading data either through a
 * local cache or straight from the API. Setting Animal runs LoadChart, which returns the cached
 * entry or fetches and caches it. FetchChart always calls the API and then writes its result into
 * the cache. Results of both commands land in Behaviour on the main thread, and a non-null
 * Behaviour is pushed into ChartModel. Errors from either command are logged and passed to
 * ApiExceptionHandler.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using BradaRio.ChartModels;
using BradaRio.Helpers;
using BradaRio.Models;
using Akavache;
using BradaRio.Services;
using Splat;
using Xamarin.Forms;
using BradaRio.Translations;

namespace BradaRio.ViewModels
{
	public class BehaviourChartViewModel : ReactiveObject, IChartViewModel<BehaviourPageModel>
	{
		/// <summary>
		/// This is an absolute moment computed once at construction, so every cache write from this
		/// instance expires at that same time however late it happens. For example, with a 2-hour
		/// setting and construction at 10:00, a fetch at 11:30 still expires at 12:00.
		/// </summary>
		private readonly DateTimeOffset _cachingDuration = DateTimeOffset.Now.AddHours(AppConfig.ChartCachingDurationInHours);

		[Reactive]
		public string Title { get; set; }

		[Reactive]
		public string Icon { get; set; }

		[Reactive]
		public AnimalModel Animal { get; set; }

		[Reactive]
		public BehaviourPageModel Behaviour { get; private set; }

		[Reactive]
		public string ExplanationText { get; private set; }

		public ReactiveCommand<Unit, BehaviourPageModel> FetchChart { get; private set; }
		ICommand IChartViewModel.FetchChart => FetchChart;

		public ReactiveCommand<Unit, BehaviourPageModel> LoadChart { get; private set; }

		public BehaviourChartModel ChartModel { get; private set; }

		private string CacheKey
		{
			get
			{
				// Gives one cache entry per animal id, and is null while no animal is set.
				return Animal != null ? $"BehaviourChart_{Animal.Id}" : null;
			}
		}

		BaseChartModel IChartViewModel.ChartModel => ChartModel;

		public BehaviourChartViewModel(AnimalModel animalToShow)
		{
			Title = Translations.Translations.Day;
			Icon = "BehaviourGraph.png";

			ChartModel = new BehaviourChartModel();

			// Clears the chart on the UI thread first, then asks the cache for this animal's
			// entry. Only on a miss does the inner lambda call the API, and GetOrFetchObject
			// stores that result under the same key.
			LoadChart = ReactiveCommand.CreateFromTask<BehaviourPageModel>(async (_) =>
			{
				Device.BeginInvokeOnMainThread(() => ChartModel.Clear());
				this.Log().Info("Load Behaviour chart from cache");
				return await BlobCache.LocalMachine.GetOrFetchObject(CacheKey, async () =>
				{
					this.Log().Info("Behaviour chart cache miss, fetch from API");

					var service = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();
					// The window runs from 30 days before now to now in UTC, formatted with the
					// invariant culture so the server string does not depend on the device locale.
					return await service.GetAnimalBehaviour(Animal.Id,
						DateTime.UtcNow.AddDays(-30).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture),
						DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture));

				}, _cachingDuration);
			});

			LoadChart.ThrownExceptions.Subscribe(exception =>
			{
				this.Log().Warn("Could not load data");
				ApiExceptionHandler.HandleException(exception);
			});

			// Skips the cache read and always calls the API for the same 30-day window.
			// ConfigureAwait(false) may resume off the UI thread, which is why results are
			// observed on the main scheduler below.
			FetchChart = ReactiveCommand.CreateFromTask<BehaviourPageModel>(async (_) =>
			{
				Device.BeginInvokeOnMainThread(() => ChartModel.Clear());
				this.Log().Info("Load Behaviour chart from API");

				var service = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();
				return await service.GetAnimalBehaviour(
						Animal.Id,
						DateTime.UtcNow.AddDays(-30).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture),
						DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture))
					.ConfigureAwait(false);
			});

			// after I fetch the data independently cache it for later use
			FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(model =>
				BlobCache.LocalMachine.InsertObject(CacheKey, model, _cachingDuration)
			);

			FetchChart.ThrownExceptions.Subscribe(exception =>
			{
				this.Log().Warn("Could not fetch data");
				ApiExceptionHandler.HandleException(exception);
			});

			// Both commands feed the same property, so whichever result arrives last is shown.
			// Marshalling to the main thread keeps the property change and the chart update it
			// triggers on the UI thread.
			LoadChart.Merge(FetchChart).ObserveOn(RxApp.MainThreadScheduler).Subscribe(x => Behaviour = x);

			// The health-alert explanation is shown only when an alert exists and its level is not
			// Normal.
			this.WhenAnyValue(x => x.Animal.Alert)
				.Subscribe(a => ExplanationText = !(a != null && a.HealthLevel != Enums.AlertLevel.Normal) ? Translations.Translations.DemoExplanationCowBehaviorDaily : Translations.Translations.DemoExplanationCowBehaviorDailyHealthAlert);

			// when the animal changes, load the chart
			this.WhenAnyValue(x => x.Animal)
				.Where(x => x != null)
				.Select(model => Unit.Default)
				.InvokeCommand(LoadChart);

			// is there behaviour data? when yes, show it on chart
			this.WhenAnyValue(x => x.Behaviour)
				.Where(x => x != null)
				.Subscribe(x => ChartModel.SetData(x.Behaviour));

			// this will trigger the whenAnyValue above
			Animal = animalToShow;
		}
	}
}
