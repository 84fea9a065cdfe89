/*
 * Creates a view model and then its page, timing each stage with a helper named after the page
 * type. It then reports appearing and disappearing until the page is disposed.
 */
using System;
using BradaRio;
using Xamarin.Forms;

namespace BradaRio.Utilities
{
	public static class LoadPageAnalyzed
	{
		public static TPage Load<TViewModel, TPage>(Func<TViewModel> vmCreator, Func<TViewModel, TPage> viewCreator) where TPage : Page, IDisposedCallback
		{
			PageAnalyticsHelper pageAnalyticsHelper = new PageAnalyticsHelper(typeof(TPage).Name);

			pageAnalyticsHelper.StartViewModelConstructor();
			var vm = vmCreator();
			pageAnalyticsHelper.FinishedViewModelConstructor();

			var page = viewCreator(vm);
			pageAnalyticsHelper.FinishedConstructor();

			EventHandler onAppearing = (ignored1, ignored2) => pageAnalyticsHelper.FinishedAppearing(true);
			EventHandler onDisappearing = (ignored1, ignored2) => pageAnalyticsHelper.FinishedDisappearing();
			// Assigned null first so the lambda can refer to itself and unsubscribe all three
			// handlers, including this one.
			EventHandler onDisposed = null;
			onDisposed = (ignored1, ignored2) =>
			{
				page.Appearing -= onAppearing;
				page.Disappearing -= onDisappearing;
				page.Disposed -= onDisposed;
			};

			page.Appearing += onAppearing;

			page.Disappearing += onDisappearing;

			page.Disposed += onDisposed;

			return page;
		}
	}
}
