/*
 * Syncs the local animal table with the remote API for the current company. Handle chooses an
 * incremental or full fetch from a stored last-sync time and writes the result to the database in
 * one transaction. It then stores a new last-sync time and signals RecentlyUpdated so listeners
 * can react.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Splat;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Enums;

namespace BradaRio.Handlers
{
	public class UpdateAnimalsCommandHandler : IHandlerFor<UpdateAnimalsCommand>, IEnableLogger
	{
		private readonly BradaRio.Services.IBradaRioApiServiceFactory _apiServiceFactory;
		private readonly BradaRio.Services.IAuthenticationService _authenticationService;
		private readonly BradaRio.Core.Interfaces.IKeyValueStoreService _keyValueStore;

		public UpdateAnimalsCommandHandler() : this(null, null, null)
		{

		}

		/// <summary>
		/// Any null argument falls back to the Splat locator; the parameterless constructor relies
		/// on this for all three.
		/// </summary>
		public UpdateAnimalsCommandHandler(BradaRio.Core.Interfaces.IKeyValueStoreService keyValueStore, BradaRio.Services.IBradaRioApiServiceFactory apiServiceFactory, BradaRio.Services.IAuthenticationService authenticationService)
		{
			_authenticationService = authenticationService ?? Locator.Current.GetService<BradaRio.Services.IAuthenticationService>();
			_keyValueStore = keyValueStore ?? Locator.Current.GetService<BradaRio.Core.Interfaces.IKeyValueStoreService>();
			_apiServiceFactory = apiServiceFactory ?? Locator.Current.GetService<BradaRio.Services.IBradaRioApiServiceFactory>();
		}

		public async Task Handle(UpdateAnimalsCommand command)
		{
			var company = _authenticationService.CurrentCompany;

			var service = await _apiServiceFactory.GetInstance().ConfigureAwait(false);

			var database = BradaRio.Database.Connection;

			var lastSync = await PeriodicWebserviceCall.ReadDateTimeFromStore("LastAnimalsSync");

			// Incremental sync needs both a stored previous sync and the command's request;
			// otherwise all animals are fetched.
			var useIncremental = lastSync.HasValue && command.UseIncrementalSync;

			var serviceFactory = Locator.Current.GetService<IBradaRioApiServiceFactory>();

			var animals = useIncremental
				? await (await serviceFactory.GetInstance()).GetModifiedAnimals(lastSync.Value)
				: await (await serviceFactory.GetInstance()).GetAllAnimals();

			this.Log().Debug("Fetched {0} animals", animals.Count);

			// If the company switched during the fetch, abort before writing another company's
			// animals.
			if (_authenticationService.CurrentCompany?.Identifier != company.Identifier)
			{
				throw new Exception("Company was changed");
			}

			// Example: three modified animals, two Actief and one not, give two upserts and one
			// delete.
			if (useIncremental)
			{
				var activeAnimals = animals.Where(model => model.Status == CowStatus.Actief);
				var nonActiveAnimals = animals.Where(model => !(model.Status == CowStatus.Actief));
				var activeAnimalsCount = 0;
				var nonActiveAnimalsCount = 0;

				database.RunInTransaction(() =>
				{
					foreach (var animal in activeAnimals)
					{
						database.InsertOrReplace(animal);
						activeAnimalsCount++;
					}

					foreach (var animal in nonActiveAnimals)
					{
						database.Delete(animal);
						nonActiveAnimalsCount++;
					}
				});

				this.Log().Debug("Updated {0} animals, removed {1} animals", activeAnimalsCount, nonActiveAnimalsCount);
			}
			else
			{
				database.RunInTransaction(() =>
				{
					// A full sync replaces the whole table and keeps only Actief animals.
					database.DeleteAll<AnimalModel>();
					database.InsertAll(animals.Where(model => model.Status == CowStatus.Actief), true);
				});
			}

			var lastSyncDate = lastSync ?? new DateTime(2000, 1, 1);

			try
			{
				// Max throws when no animal has a DateModified, including when the result is
				// empty; the catch then keeps the previous date.
				var lastModified = animals
					.Where(model => model.DateModified.HasValue)
					.Max(model => model.DateModified.Value);

				// The stored date only moves forward.
				if (lastModified > lastSyncDate)
				{
					lastSyncDate = lastModified;
				}
			}
			catch
			{
			}

			await BlobCache.UserAccount.InsertObject("LastAnimalsSync", lastSyncDate);

			// Subscribers are notified only after the new sync time is stored.
			Locator.Current.GetService<PeriodicWebserviceCall>().RecentlyUpdated.OnNext(Unit.Default);
		}

	}
}
