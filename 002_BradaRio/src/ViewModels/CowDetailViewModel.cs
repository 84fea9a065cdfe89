/*
 * Builds the label/value rows and alert buttons that describe one cow on a detail screen. Setting
 * CowToShow drives two main-thread subscriptions: one rebuilds Details for any value, including
 * null, and the other rebuilds AlertButtons only for a non-null cow. A throttled stream of
 * acknowledged action alerts from PeriodicWebserviceCall clears snoozed alerts on the shown cow
 * and rebuilds the buttons. The permission set and the two settings are read once, in the
 * parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    public class CowDetailViewModel : ReactiveObject
    {
        /// <summary>
        /// Assigning a cow here is what refreshes both Details and AlertButtons, through the
        /// subscriptions set up in the constructor.
        /// </summary>
        [Reactive] public AnimalModel CowToShow { get; set; }
        [Reactive] public string Icon { get; set; }
        [Reactive] public string Title { get; set; }
        [Reactive] public List<KeyValuePair<string, string>> Details { get; set; }
        [Reactive] public List<AlertButton> AlertButtons { get; set; }

        /// <summary>
        /// Each command returns the AlertButton it was executed with, so whoever subscribes to the
        /// command receives the tapped button; the buttons in SetupAlerts are wired to these.
        /// </summary>
        public ReactiveCommand<AlertButton, AlertButton> NavigateToActivityChartCommand;
        public ReactiveCommand<AlertButton, AlertButton> NavigateToBehaviourChartCommand;
        public ReactiveCommand<AlertButton, AlertButton> NavigateToTransitionPeriodChartCommand;

        /// <summary>
        /// A fraction of the previous minutes, derived from the percentage setting divided by 100;
        /// TrendSymbol uses it as a tolerance band.
        /// </summary>
        private readonly double _permissibleDeviationPercentage;
        /// <summary>
        /// A number of hours; rumination and eating minutes are shown only if the sensor synced
        /// within this window.
        /// </summary>
        private readonly double _expirationPeriod;

        private readonly SecurityPageModel _security;
        /// <summary>
        /// Set only by the two-argument constructor and copied onto every alert button.
        /// </summary>
        private bool _showActionAlertButton;

        public CowDetailViewModel()
        {
            NavigateToActivityChartCommand = ReactiveCommand.Create((AlertButton x) => x);
            NavigateToBehaviourChartCommand = ReactiveCommand.Create((AlertButton x) => x);
            NavigateToTransitionPeriodChartCommand = ReactiveCommand.Create((AlertButton x) => x);

            Icon = "Cow.png";
            Title = Translations.Translations.CowDetails;
            Details = new List<KeyValuePair<string, string>>();
            AlertButtons = new List<AlertButton>();

            // The setting is a percentage, so it is divided by 100 before TrendSymbol multiplies
            // it by previous minutes.
            _permissibleDeviationPercentage = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.BehaviorPermissibleDeviationPercentage, 1) / 100;
            _expirationPeriod = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.ExpirationPeriod, 1); // Default: 1 hour

            var securityService = Locator.Current.GetService<IAuthorizationService>();
            _security = securityService.CurrentSecurity;

            //Show the cow details in the details section
            this.WhenAnyValue(x => x.CowToShow)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(cow =>
                {
                    AddCowDetailsToForm(cow);

                });

            //Showing the alert buttons
            this.WhenAnyValue(x => x.CowToShow)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    SetupAlerts();
                });


            var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();
            //Acknowledge an alert: Setup alerts again!!
            periodicWebserviceCall.ActionAlertsUpdated
                .Throttle(TimeSpan.FromMilliseconds(300)) // prevent multiple calls in short time, because loop over dic
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(actionAlert =>
                {
                    ResetAlerts(actionAlert);
                });

        }
        /// <summary>
        /// this() runs first so the subscriptions exist; the flag is assigned before CowToShow so
        /// SetupAlerts, triggered by that assignment, already sees it.
        /// </summary>
        public CowDetailViewModel(AnimalModel CowToShow, bool showActionAlertButton) : this()
        {
            _showActionAlertButton = showActionAlertButton;
            this.CowToShow = CowToShow;
        }

        /// <summary>
        /// Collects rows into a new list and assigns Details once at the end, so the bound view
        /// gets a single change; a null cow yields an empty list.
        /// </summary>
        private void AddCowDetailsToForm(AnimalModel cow)
        {
            var cowDetails = new List<KeyValuePair<string, string>>();
            if (cow != null)
            {
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_AnimalNumber, $"{cow.AnimalNr}"));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_RegistrationNumber, cow.RegistrationNr ?? ""));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Name, cow.Name ?? ""));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Group, cow.PhysicalGroupName ?? ""));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.DaysInMilkingAbbreviation, $"{cow.DaysInMilkClientCalc}"));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_DateOfBirth, $"{cow.DateOfBirth:dd/MMM/yyyy}"));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Age, cow.Age ?? ""));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_LactationNumber, $"{cow.LactationNr}"));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Dry, (cow.IsDry ? Translations.Translations.Yes : Translations.Translations.No) ?? ""));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Young, (cow.IsYoung ? Translations.Translations.Yes : Translations.Translations.No) ?? ""));

                // A blank row used as a visual separator between the identity block and the
                // fertility block.
                cowDetails.Add(new KeyValuePair<string, string>(" ", " "));


                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.FertilityStatus, cow.FertilityStatusText ?? ""));
                // The fertility insights row appears only when the current user holds that
                // permission.
                if (_security.ContainsPermission(Permissions.FertilityInsights))
                {
                    cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.FertilityInsightsStatus, cow.FertilityInsightsStatusText ?? ""));
                }
                // Days before calving is shown only when an expected calving date exists.
                if (cow.ExpectedCalvingDate != null)
                {
                    cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.DaysBeforeCalving, $"{cow.DaysBeforeCalving()}"));
                }

                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_NumberOfInseminations, $"{cow.NumberOfInseminations}"));
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.SireName, cow.SireName ?? ""));

                if (cow.ExpectedCalvingInterval != null)
                {
                    cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.ExpectedCalvingInterval, $"{cow.ExpectedCalvingInterval}"));
                }


                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_LastCalvingDate, $"{cow.LastCalvingDate:dd/MMM/yyyy}"));

                //Only show the last mouthful times IF recent enough!!
                if (_security.ContainsPermission(Permissions.KoeOverzichtHerkauwMinuten))
                {
                    if (cow.Device?.LastSynchonisation != null)
                    {
                        var expirationDate = DateTime.UtcNow.AddHours(-_expirationPeriod);
                        if (cow.Device.LastSynchonisation >= expirationDate)
                        {
                            cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.RuminationMinutes, $"{cow.RuminatingMinutes}{TrendSymbol(cow.RuminatingMinutes, cow.PreviousRuminatingMinutes)}"));
                            cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.EatingMinutes, $"{cow.EatingMinutes}{TrendSymbol(cow.EatingMinutes, cow.PreviousEatingMinutes)}"));
                        }
                    }
                }

                // A second blank separator row before the sensor block.
                cowDetails.Add(new KeyValuePair<string, string>(" ", " "));


                // A null or empty DeviceId is shown as the not-linked text.
                cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_SensoorId, (string.IsNullOrEmpty(cow.DeviceId) ? Translations.Translations.NotLinked : cow.DeviceId) ?? ""));

                if (cow.Device != null)
                {
                    // Sync time and parent rows need both a device and a recorded sync; the parent
                    // is shown as "Type: Name", or "-" when there is none.
                    if (cow.Device.LastSynchonisation != null)
                    {
                        cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_LastSyncDate, $"{cow.Device.LastSynchonisation.Value.HumanReadableTimeDifference(DateTime.UtcNow)}"));
                        cowDetails.Add(new KeyValuePair<string, string>(Translations.Translations.Label_LastParent, cow.Device.Parent != null ? $"{cow.Device.Parent?.Type}: {cow.Device.Parent?.Name}" : "-"));
                    }
                }
            }

            Details = cowDetails;
        }
        /// <summary>
        /// Requires a non-null CowToShow; both callers ensure this. Produces up to three buttons in
        /// a fixed order (heat, health, transition), each present only when its alert date is set.
        /// </summary>
        private void SetupAlerts()
        {
            var alertButtons = new List<AlertButton>();

            var showHeatButton = CowToShow.Alert?.HeatAlertDateTime != null;
            var showHealthButton = CowToShow.Alert?.HealthAlertDateTime != null;
            var showTransitionAlertButton = CowToShow.TransitionAlert?.LastAlertDate != null;

            // A horizontal padding of 5 and vertical padding of 0, shared by every button.
            var thickness = new Xamarin.Forms.Thickness(5, 0);

            if (showHeatButton)
            {
                var heatButton = new AlertButton()
                {
                    Padding = thickness,
                    AlertType = AlertType.Heat,
                    Animal = CowToShow,
                    Command = NavigateToActivityChartCommand,
                    ShowActionAlertButton = _showActionAlertButton
                };
                alertButtons.Add(heatButton);
            }

            if (showHealthButton)
            {
                var healthButton = new AlertButton()
                {
                    Padding = thickness,
                    AlertType = AlertType.Health,
                    Animal = CowToShow,
                    Command = NavigateToBehaviourChartCommand,
                    ShowActionAlertButton = _showActionAlertButton
                };
                alertButtons.Add(healthButton);
            }

            if (showTransitionAlertButton)
            {
                var transitionAlertButton = new AlertButton()
                {
                    Padding = thickness,
                    AlertType = AlertType.TransitionAlert,
                    Animal = CowToShow,
                    Command = NavigateToTransitionPeriodChartCommand,
                    ShowActionAlertButton = _showActionAlertButton
                };
                alertButtons.Add(transitionAlertButton);
            }

            // Replacing the whole list raises one property change for the view.
            AlertButtons = alertButtons;
        }

        /// <summary>
        /// The null check covers alerts that arrive before any cow is assigned.
        /// </summary>
        private void ResetAlerts(ActionAlertModel actionAlert)
        {
            if (CowToShow == null)
            {
                return;
            }

            // A single-entry dictionary keyed by the alert id immediately followed by its type,
            // with no separator, for ResetSnoozedAlerts.
            var dict = new Dictionary<string, ActionAlertModel>
            {
                { $"{actionAlert.AlertId}{actionAlert.AlertType}", actionAlert }
            };

            CowToShow.ResetSnoozedAlerts(dict);
            // Buttons are rebuilt afterwards so the view reflects the cow's updated alert state.
            SetupAlerts();
        }

        /// <summary>
        /// Returns "+" or "-" only when the current value lies outside a tolerance band around the
        /// previous one, else "". Example: previous 400 with a fraction of 0.05 gives a band of 20;
        /// current 430 gives 410 &gt; 400, so "+"; current 375 gives 395 &lt; 400, so "-"; current
        /// 410 gives "".
        /// </summary>
        private string TrendSymbol(int? currentMinutes, int? previousMinutes)
        {
            // If either value is null, no trend can be computed and the method falls through to
            // "".
            if (currentMinutes != null && previousMinutes != null)
            {
                var permissibleDeviationMinutes = previousMinutes * _permissibleDeviationPercentage;
                // The comparisons are strict, so a value exactly on the band edge returns "".
                if ((currentMinutes - permissibleDeviationMinutes) > previousMinutes)
                {
                    return "+";
                }
                if ((currentMinutes + permissibleDeviationMinutes) < previousMinutes)
                {
                    return "-";
                }
            }
            return "";
        }
    }
}
