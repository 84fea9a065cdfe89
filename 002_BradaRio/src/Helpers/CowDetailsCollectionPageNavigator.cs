/*
 * Opens cow detail pages inside the detail area of the home page. Each method pushes a
 * CowDetailsCollectionPage, built from the animal list, the chosen animal and the starting tab,
 * onto the Detail navigation. Nothing happens when MainPage is not a MasterDetailHomePage. ToChart
 * picks the tab from an alert type, and the chart helpers navigate only when the security model
 * captured at construction grants their permission.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace BradaRio.Helpers
{
    public class CowDetailsCollectionPageNavigator
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly SecurityPageModel _security;

        /// <summary>
        /// Without an argument, the service comes from the Splat locator. CurrentSecurity is read
        /// once here, so a later replacement of it is not seen by this navigator.
        /// </summary>
        public CowDetailsCollectionPageNavigator(IAuthorizationService authorizationService = null)
        {
            _authorizationService = authorizationService ?? Locator.Current.GetService<IAuthorizationService>();
            _security = _authorizationService.CurrentSecurity;
        }

        /// <summary>
        /// Opens the general details tab with no permission check; ToChart also uses this as its
        /// fallback.
        /// </summary>
        public async Task ToCowDetails(IReadOnlyList<AnimalModel> animalList, AnimalModel animal)
        {
            if (Application.Current.MainPage is MasterDetailHomePage page)
            {
                await page.Detail.Navigation.PushAsync(new CowDetailsCollectionPage(_security, animalList, animal, CurrenCollectionPage.CowDetails)).ConfigureAwait(false);
            }
        }

        public async Task ToChart(IReadOnlyList<AnimalModel> animalList, AnimalModel animal, AlertType alertType)
        {
            // With no specific alert, the behaviour chart is tried first, then the activity chart,
            // then plain details, so a user without chart permissions still lands on a page.
            // Health types open behaviour, heat opens activity, and transition opens the
            // transition chart; each does nothing when its permission is missing, and unlisted
            // alert types open nothing.
            switch (alertType)
            {
                case AlertType.None:
                case AlertType.Any:
                    if (_security.ContainsPermission(Permissions.KoeDetailsGedrag))
                    {
                        await ToBehaviourChart(animalList, animal);
                    }
                    else if (_security.ContainsPermission(Permissions.KoeDetailsActiviteit))
                    {
                        await ToActivityChart(animalList, animal);
                    }
                    else
                    {
                        await ToCowDetails(animalList, animal);
                    }

                    break;
                case AlertType.Health:
                case AlertType.HealthV2:
                    await ToBehaviourChart(animalList, animal);
                    break;
                case AlertType.Heat:
                    await ToActivityChart(animalList, animal);
                    break;
                case AlertType.TransitionAlert:
                    await ToTransitionPeriodChart(animalList, animal);
                    break;
            }
        }
        
        /// <summary>
        /// Needs KoeDetailsGedrag; without it the task completes without navigating.
        /// </summary>
        private async Task ToBehaviourChart(IReadOnlyList<AnimalModel> animalList, AnimalModel animal)
        {
            if (_security.ContainsPermission(Permissions.KoeDetailsGedrag))
            {
                if (Application.Current.MainPage is MasterDetailHomePage page)
                {
                    await page.Detail.Navigation.PushAsync(new CowDetailsCollectionPage(_security, animalList, animal, CurrenCollectionPage.BehaviourByHourChart)).ConfigureAwait(false);
                }
            }
        }

        private async Task ToActivityChart(IReadOnlyList<AnimalModel> animalList, AnimalModel animal)
        {
            if (_security.ContainsPermission(Permissions.KoeDetailsActiviteit))
            {
                if (Application.Current.MainPage is MasterDetailHomePage page)
                {
                    await page.Detail.Navigation.PushAsync(new CowDetailsCollectionPage(_security, animalList, animal, CurrenCollectionPage.ActivityChart)).ConfigureAwait(false);
                }
            }
        }
        
        private async Task ToTransitionPeriodChart(IReadOnlyList<AnimalModel> animalList, AnimalModel animal)
        {
            if (_security.ContainsPermission(Permissions.KoeDetailsTransitiePeriode))
            {
                if (Application.Current.MainPage is MasterDetailHomePage page)
                {
                    await page.Detail.Navigation.PushAsync(new CowDetailsCollectionPage(_security, animalList, animal, CurrenCollectionPage.CowTransitionPeriodChartPage)).ConfigureAwait(false);
                }
            }
        }
    }
}
