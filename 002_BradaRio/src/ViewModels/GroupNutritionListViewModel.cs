/*
 * Reads every group from the database when it is constructed and puts the groups into a source
 * cache keyed by group Id, so groups that share an Id end up as one entry. The cache is bound on
 * the main thread to the read-only NutritionGroups collection. A command opens a nutrition chart
 * page for a chosen group on the detail navigation stack of the home page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;

using DynamicData;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	public class GroupNutritionListViewModel : ReactiveObject
	{
		private readonly SourceCache<GroupModel, long> _groupsSourceList;
		private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<GroupModel> _nutritionGroups;

		[Reactive]
		public string Title { get; set; }

		[Reactive]
		public string Icon { get; set; }

		public System.Collections.ObjectModel.ReadOnlyObservableCollection<GroupModel> NutritionGroups
		{
			get { return _nutritionGroups; }
		}

		public ReactiveCommand<GroupModel, System.Reactive.Unit> NavigateToNutritionChart
		{
			get; private set;
		}

		public GroupNutritionListViewModel()
		{
			Title = Translations.Translations.NutritionGroups;

			Icon = "List.png";

			_groupsSourceList = new SourceCache<GroupModel, long>(g => g.Id);

			// The binding is set up before the cache is filled, so the initial batch reaches
			// NutritionGroups through this pipeline.
			_groupsSourceList.Connect()
				.ObserveOn(RxApp.MainThreadScheduler)
				.Bind(out _nutritionGroups)
				.DisposeMany()
				.Subscribe();

			// The first ToList loads the whole table, and the groups are then ordered in memory
			// with GroupNameComparer before the cache is filled.
			var groups = Database.Connection.Table<GroupModel>().ToList()
				.OrderBy(model => model, new GroupNameComparer()).ToList();

			_groupsSourceList.Edit(innerList =>
			{
				innerList.Clear();

				innerList.AddOrUpdate(groups);
			});

			// Requires Application.Current.MainPage to be a MasterDetailHomePage.
			// ConfigureAwait(true) resumes on the captured UI context after the page is pushed.
			NavigateToNutritionChart = ReactiveCommand.CreateFromTask<GroupModel>(async group =>
		   {
			   await (Application.Current.MainPage as MasterDetailHomePage).Detail.Navigation
				   .PushAsync(new NutritionChartCollectionPage(group)).ConfigureAwait(true);
		   });
		}

		/// <summary>
		/// Orders every biological group before every non-biological one and uses a different name
		/// ordering within each kind.
		/// </summary>
		private class GroupNameComparer : IComparer<GroupModel>
		{
			private readonly NumericBeforeAlphanumericComparer _subComparer = new NumericBeforeAlphanumericComparer();

			public int Compare(GroupModel x, GroupModel y)
			{
				if (x.IsBiologicalGroup && y.IsBiologicalGroup)
				{
					// Comparer.Default compares the two names with the current culture's string
					// comparison.
					return System.Collections.Comparer.Default.Compare(x.Name, y.Name);
				}

				if (!x.IsBiologicalGroup && !y.IsBiologicalGroup)
				{
					// Non-biological names go through NumericBeforeAlphanumericComparer.
					return _subComparer.Compare(x.Name, y.Name);
				}

				// Mixed pair: if x is the biological one it sorts first (-1). Otherwise y is, and
				// x sorts after it (1).
				if (x.IsBiologicalGroup)
				{
					return -1;
				}

				return 1;
			}
		}
	}
}
