/*
 * Backs the side menu. It shows the selected company's name, read once from the authentication
 * service at construction, and offers commands to deselect the company or log out. Both commands
 * call the service with force set to false and write any exception to the console.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
	public class MenuViewModel : ReactiveObject
	{
		[Reactive]
		public string SelectedCompany { get; set; }

		public ReactiveCommand<Unit, Unit> ChangeSelectedCompany { get; private set; }

		public ReactiveCommand<Unit, Unit> LogoutCommand { get; private set; }

		public MenuViewModel()
		{
			var authService = Locator.Current.GetService<IAuthenticationService>();
			// Stays null when the service has no current company.
			SelectedCompany = authService.CurrentCompany?.Name;

			ChangeSelectedCompany = ReactiveCommand.CreateFromTask(() => authService.DeselectCompany(force: false));
			ChangeSelectedCompany.ThrownExceptions.Subscribe(Console.WriteLine);

			LogoutCommand = ReactiveCommand.CreateFromTask(() => authService.Logout(force: false));
			LogoutCommand.ThrownExceptions.Subscribe(Console.WriteLine);
		}
	}
}
