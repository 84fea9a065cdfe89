/*
 * Refreshes the locally stored alerts for the current company from the API service, logging and
 * returning early when there is no company. Handle fetches all alerts and can first run an animal
 * update when some alerts point to animals with no local row. It then checks that the company did
 * not change during the awaits, replaces the whole alert table in one transaction and pushes a
 * signal through PeriodicWebserviceCall.RecentlyUpdated.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BradaRio.Models;
using BradaRio.Services;
using SQLite;
using Splat;

namespace BradaRio.Handlers
{
	public class UpdateAlertsCommand
	{
        /// <summary>
        /// When true, Handle runs an UpdateAnimalsCommand if any fetched alert refers to an animal
        /// that has no local AnimalModel row.
        /// </summary>
        public bool UpdateAnimalsWhenMissing { get; set; }
    }

    public class UpdateAlertsCommandHandler : IHandlerFor<UpdateAlertsCommand>, IEnableLogger
    {
        private readonly IBradaRioApiServiceFactory _apiServiceFactory;
        private readonly IAuthenticationService _authenticationService;

        public UpdateAlertsCommandHandler()
            : this(null, null)
        {
        }

        public UpdateAlertsCommandHandler(IBradaRioApiServiceFactory apiServiceFactory,
           IAuthenticationService authenticationService)

        {
            _authenticationService =
                authenticationService ?? Locator.Current.GetService<IAuthenticationService>();
            _apiServiceFactory = apiServiceFactory ?? Locator.Current.GetService<IBradaRioApiServiceFactory>();
        }

        public async Task Handle(UpdateAlertsCommand command)
        {
            // The company is captured before any await so it can be compared again after the slow
            // calls below.
            var company = _authenticationService.CurrentCompany;
            if (company == null)
            {
                this.Log().Info("UpdateAlertsCommand: No company so just do nothing");
                return;
            }

            this.Log().Info($"Start handling of UpdateAlertsCommand, with UpdateAnimalsWhenMissing={command.UpdateAnimalsWhenMissing}.");

            var bradaRioApiService = await _apiServiceFactory.GetInstance()
                .ConfigureAwait(continueOnCapturedContext: false);

            var database = Database.Connection;
            var alerts = await bradaRioApiService.GetAllAlerts()
                .ConfigureAwait(continueOnCapturedContext: false);
            // Example: alerts for animals 1, 1, 2 and 3 give three distinct ids; if only two of
            // them exist in the AnimalModel table, the animal update below runs.
            var allAnimalIds = alerts.Select(x => x.AnimalId).Distinct().ToList();

            this.Log().Info($"Received {alerts.Count} alerts, belonging to {allAnimalIds.Count} animals.");

            var animalsNeeded = database.Table<AnimalModel>().Where(x => allAnimalIds.Contains(x.Id)).Count();        
            this.Log().Info($"{animalsNeeded} of these animals are known localy");
            if (animalsNeeded < allAnimalIds.Count && command.UpdateAnimalsWhenMissing)
            {
                await Locator.Current.GetService<IHandlerFor<UpdateAnimalsCommand>>()
                    .Handle(new UpdateAnimalsCommand())
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            // Check if no company change
            if (_authenticationService.CurrentCompany?.Identifier != company.Identifier)
            {
                // Throwing here leaves the previously stored alerts untouched, so alerts fetched
                // for one company are not written after a switch to another.
                throw new Exception("Company was changed");
            }

            // DeleteAll and InsertAll share one transaction, so if the insert fails the delete is
            // rolled back and the old alerts remain.
            database.RunInTransaction(() =>
            {
                database.DeleteAll<AlertModel>();
                database.InsertAll(alerts, runInTransaction: true);
            });

            // Signal that there are new alerts available
            Locator.Current.GetService<PeriodicWebserviceCall>().RecentlyUpdated.OnNext(Unit.Default);

            this.Log().Info($"Handler is done");
        }
    }
}
