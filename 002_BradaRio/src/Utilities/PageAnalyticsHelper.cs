/*
 * Times one page from its construction and reports through IAnalyticsService. It sends an OPEN
 * event once the view has appeared and data is ready, and a CLOSE event with how long the page was
 * shown. OPEN durations are milliseconds since the constructor. The view-model stopwatch runs only
 * between the Start and Finished view-model calls.
 */
using System;
using System.Diagnostics;
using BradaRio.Services;
using Splat;

namespace BradaRio.Utilities
{
	public class PageAnalyticsHelper
	{
		private string _pageName;

		private Stopwatch _viewModelStopwatch;
		private Stopwatch _pageStopwatch;
		private Stopwatch _pageWatchingStopwatch;
		private long _constructorTime;
		private long _viewCreationTime;
		private long _dataReadyTime;
		private int _dataNumItems;

		public PageAnalyticsHelper(String pageName)
		{
			_pageName = pageName;
			_viewModelStopwatch = new Stopwatch();
			_pageWatchingStopwatch = new Stopwatch();
			_pageStopwatch = Stopwatch.StartNew();
		}

		/// <summary>
		/// Stopwatch.Start resumes rather than resets, so repeated Start/Finished pairs add up.
		/// </summary>
		public void StartViewModelConstructor()
		{
			_viewModelStopwatch.Start();
		}

		public void FinishedViewModelConstructor()
		{
			_viewModelStopwatch.Stop();
		}

		public void FinishedConstructor()
		{
			_constructorTime = _pageStopwatch.ElapsedMilliseconds; ;
		}

		public void FinishedAppearing(Boolean withoutDataReady = false)
		{
			// Only the first appearance records the view creation time; 0 means it has not been
			// recorded yet.
			if (_viewCreationTime == 0)
				_viewCreationTime = _pageStopwatch.ElapsedMilliseconds;

			// A page with no data to wait for reports at once, with 0 items and the view time as
			// the data-ready time, and stops the page stopwatch.
			if (withoutDataReady)
			{
				Locator.Current.GetService<IAnalyticsService>().Track($"OPEN {_pageName}",
															("ViewModelCreationDuration", $"{_viewModelStopwatch.ElapsedMilliseconds}"),
															("ViewCreationDuration", $"{_viewCreationTime}"),
															("DataReadyDuration", $"{_viewCreationTime}"),
															("NumDataItems", "0"));

				_pageStopwatch.Stop();
			}
			else if (_dataReadyTime > 0)
			{
				Locator.Current.GetService<IAnalyticsService>().Track($"OPEN {_pageName}",
															("ViewModelCreationDuration", $"{_viewModelStopwatch.ElapsedMilliseconds}"),
															("ViewCreationDuration", $"{_viewCreationTime}"),
															("DataReadyDuration", $"{_dataReadyTime}"),
															("NumDataItems", $"{_dataNumItems}"));
			}

			// Restarted on each appearance, so WatchDuration covers only the latest visit.
			_pageWatchingStopwatch.Restart();
		}

		public void DataReady(int numItems)
		{
			_dataReadyTime = _pageStopwatch.ElapsedMilliseconds;
			_dataNumItems = numItems;
			if (_viewCreationTime > 0)
			{
				Locator.Current.GetService<IAnalyticsService>().Track($"OPEN {_pageName}",
																	("ViewModelCreationDuration", $"{_viewModelStopwatch.ElapsedMilliseconds}"),
																	("ViewCreationDuration", $"{_viewCreationTime}"),
																	("DataReadyDuration", $"{_dataReadyTime}"),
																	("NumDataItems", $"{_dataNumItems}"));
			}
		}

		public void FinishedDisappearing()
		{
			_pageWatchingStopwatch.Stop();
			Locator.Current.GetService<IAnalyticsService>().Track($"CLOSE {_pageName}", ("WatchDuration", $"{_pageWatchingStopwatch.ElapsedMilliseconds}"));
		}
	}
}
