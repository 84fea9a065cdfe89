/*
 * Backs the login screen. The Login command clears demo mode, checks for internet access, then
 * asks the maintenance service whether the servers are in maintenance. It calls the authentication
 * service only when both checks pass, and shows an alert and stops otherwise. StartDemo sets demo
 * mode and goes straight to the same login call, with no checks. ChangeApiUrl switches the base
 * API URL and recomputes UrlWarning, which is set when the current URL is not the first entry of
 * the available list. Services are resolved from the Splat Locator in the constructor, so they
 * must be registered before this view model is created.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Core.Interfaces;

using Xamarin.Essentials;
using Xamarin.Forms;

using ReactiveUI;
using Services;
using Splat;
using BradaRio.Services;
using BradaRio.Demo;
using BradaRio.Exceptions;

namespace BradaRio.ViewModels
{
	/// <summary>
	/// Login view model.
	/// </summary>
	public sealed class LoginViewModel : ReactiveObject
	{
		/// <summary>
		/// Design mode.
		/// </summary>
		public static LoginViewModel DesignInstance { get; set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		[ReactiveUI.Fody.Helpers.Reactive]
		public string Title { get; set; }

		/// <summary>
		/// Backing field for UrlWarning; null means no warning is shown.
		/// </summary>
		private string _urlWarning;

		// Base API URL service.
		private readonly IApiBaseUrlService _baseApiService;

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:BradaRio.ViewModels.LoginViewModel"/> show url
		/// warning.
		/// </summary>
		/// <value><c>true</c> if show url warning; otherwise, <c>false</c>.</value>
		public bool ShowUrlWarning => UrlWarning != null;

		/// <summary>
		/// Gets the url warning.
		/// </summary>
		/// <value>The url warning.</value>
		public string UrlWarning
		{
			get
			{
				return _urlWarning;
			}
			set
			{
				// ShowUrlWarning is computed from this field and has no setter of its own, so its
				// change events are raised here together with those for UrlWarning.
				this.RaisePropertyChanging(nameof(UrlWarning));
				this.RaisePropertyChanging(nameof(ShowUrlWarning));
				_urlWarning = value;
				this.RaisePropertyChanged(nameof(UrlWarning));
				this.RaisePropertyChanged(nameof(ShowUrlWarning));
			}
		}

		/// <summary>
		/// Gets the login.
		/// </summary>
		/// <value>The login.</value>
		public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> Login { get; }

		/// <summary>
		/// Gets the start demo.
		/// </summary>
		/// <value>The start demo.</value>
		public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> StartDemo { get; }

		/// <summary>
		/// Gets the change API URL.
		/// </summary>
		/// <value>The change API URL.</value>
		public ReactiveCommand<string, System.Reactive.Unit> ChangeApiUrl { get; }

		/// <summary>
		/// Passed through from the service unchanged; IsAlternativeServerUsed treats index 0 as the
		/// default server.
		/// </summary>
		public System.Collections.Generic.IReadOnlyList<(string name, string url, string aadB2CclientId)> AvailableApiUrls => _baseApiService.AvailableApiUrls;

		/// <summary>
		/// Initializes a new instance of the <see cref="LoginViewModel"/> class.
		/// </summary>
		public LoginViewModel()
		{
			Title = Translations.Translations.Login;

			var authService = Locator.Current.GetService<IAuthenticationService>();
			_baseApiService = Locator.Current.GetService<IApiBaseUrlService>();

			Login = ReactiveCommand.CreateFromTask(async (o) =>
			{
				// Cleared first so a real login never runs with the demo flag left on by an
				// earlier StartDemo.
				DemoState.DemoMode = false;
				if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				{
					await Application.Current.MainPage.DisplayAlert(Translations.Translations.UserError_UnableToLogin,
												Translations.Translations.Message_PleaseCheckYourInternetConnection,
												Translations.Translations.Ok)
								  .ConfigureAwait(false);
					return;
				}

				var maintenanceService = Locator.Current.GetService<MaintenanceService>();
				// Reset before the check so a true value left by an earlier attempt does not block
				// this one; only the check can set it again.
				maintenanceService.ServersAreInMaintenance = false;
				await maintenanceService.CheckIfServersAreGoneIntoMaintenanceAsync();

				if (maintenanceService.ServersAreInMaintenance)
				{
					await Application.Current.MainPage.DisplayAlert(Translations.Translations.UserError_UnableToLogin,
												Translations.Translations.Maintenance,
												Translations.Translations.Ok)
								  .ConfigureAwait(false);
					return;
				}

				await authService.Login()
								 .ConfigureAwait(false);
			});

			// Exceptions thrown inside the Login command arrive here. An
			// InvalidCredentialsException wrapped as the inner exception gets the credentials
			// alert; anything else gets the connectivity alert and is written to the console.
			Login.ThrownExceptions
				 .Subscribe(async exc =>
				 {
					if (exc.InnerException is InvalidCredentialsException)
					{
						await Application.Current.MainPage.DisplayAlert(Translations.Translations.UserError_UnableToLogin,
													Translations.Translations.UserWarning_InvalidCredentials,
													Translations.Translations.Ok)
									  .ConfigureAwait(false);
					}
					else
					{
						await Application.Current.MainPage.DisplayAlert(Translations.Translations.UserError_UnableToLogin,
													Translations.Translations.Message_PleaseCheckYourInternetConnection,
													Translations.Translations.Ok)
									  .ConfigureAwait(false);

						Console.WriteLine($"Login exception: {exc}");
					}
				 });

			// Unlike Login, this command skips the connectivity and maintenance checks, and its
			// results are delivered on the main thread.
			StartDemo = ReactiveCommand.CreateFromTask(async (o) =>
			{
				DemoState.DemoMode = true;
				await authService.Login()
								 .ConfigureAwait(false);
			}, outputScheduler: RxApp.MainThreadScheduler);

			// Computed once at construction so the view shows the right warning before any URL
			// change.
			UpdateUrlWarning();
			ChangeApiUrl = ReactiveCommand.CreateFromTask<string>(async (url) =>
			{
				_baseApiService.SetBaseApiUrl(url);
				// Queued on the main thread because the property change events drive the UI and
				// the command body may not run there.
				Device.BeginInvokeOnMainThread(UpdateUrlWarning);
			});
		}

		void UpdateUrlWarning()
		{
			UrlWarning = IsAlternativeServerUsed()
						? Translations.Translations.AlternativeServerWarning
						: null;
		}

		/// <summary>
		/// Example: if the list starts with URL A and the current URL is A, this returns false and
		/// UrlWarning becomes null; with any other URL it returns true.
		/// </summary>
		bool IsAlternativeServerUsed() => _baseApiService.CurrentBaseApiUrl != _baseApiService.AvailableApiUrls[0].apiUrl;

		private async Task ChangeApiUrl_ExecuteAsync(string url)
		{
			_baseApiService.SetBaseApiUrl(url);
			Device.BeginInvokeOnMainThread(UpdateUrlWarning);
		}
	}
}
