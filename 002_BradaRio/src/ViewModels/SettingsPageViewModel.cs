/*
 * Builds the data behind the settings page. Connection details, the user name and the language are
 * read once from services resolved through Splat's Locator. Three display switches are loaded from
 * SettingsService and written back on every later change. Management settings are read through
 * SettingsUtil and grouped under translated headings as rows of label and display text. Each row's
 * number or string goes through a converter that produces a formatted number, On/Off, or a
 * localized string. Groups are added in a fixed order during construction, and the fertility and
 * nutrition groups appear only when the given security model grants the matching permission.
 */
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Splat;

namespace BradaRio.ViewModels
{
    using Translations = BradaRio.Translations.Translations;

    /// <summary>
    /// Properties marked Reactive raise change notifications when set; ManagementSettings and the
    /// command are plain auto-properties, so replacing them after construction would not notify a
    /// bound view.
    /// </summary>
    public class SettingsPageViewModel : ReactiveObject
    {
        [Reactive] public string Title { get; set; }
        [Reactive] public string Icon { get; set; }
        [Reactive] public string ApiURL { get; set; }
        [Reactive] public string LoggedInUser { get; set; }
        [Reactive] public string Language { get; set; }
        [Reactive] public bool FahrenheitEnabled { get; set; }
        [Reactive] public bool ShowAnimalName { get; set; }
        [Reactive] public bool ShowActivityOnActivityChart { get; set; }
        [Reactive] public List<string> TemperatureOptions { get; set; }
        /// <summary>
        /// Each entry's Key is a group heading and its Value is the list of rows in that group,
        /// each row being a setting label paired with its display text; entries keep the order in
        /// which the constructor adds them.
        /// </summary>
        public List<KeyValuePair<string, List<KeyValuePair<string, string>>>> ManagementSettings { get; set; }
        public ReactiveCommand<Unit, Unit> NavigateToNotificationSettings { get; set; }

        /// <summary>
        /// The three switches are stored as soon as they change, under the keys the lists and
        /// charts read.
        /// </summary>
        public SettingsPageViewModel(SecurityPageModel security)
        {
            Title = Translations.Settings;
            Icon = "Settings.png";
            // Locator.Current.GetService yields null for an unregistered service, which would make
            // this member access throw, so these services must be registered before the view model
            // is created.
            ApiURL = Locator.Current.GetService<Core.Interfaces.IApiBaseUrlService>().CurrentBaseApiUrl;
            LoggedInUser = Locator.Current.GetService<IAuthenticationService>().CurrentUsername;
            Language = Translations.ThisLanguage;
            TemperatureOptions = new List<string> { "°C", "°F" };

            // The same service instance is captured by the three subscriptions below, so it stays
            // referenced for as long as they do.
            var settingsService = Locator.Current.GetService<SettingsService>();
            // When nothing is stored yet, Fahrenheit and animal names start off and activity on
            // the chart starts on.
            FahrenheitEnabled = settingsService.GetSetting("SettingFahrenheitEnabled", false);
            ShowAnimalName = settingsService.GetSetting("SettingShowAnimalName", false);
            ShowActivityOnActivityChart = settingsService.GetSetting("SettingShowActivityOnActivityChart", true);
            // WhenAnyValue emits the current value as soon as it is subscribed; Skip(1) drops that
            // first emission so loading does not immediately write back the value just read, and
            // only user changes are saved.
            this.WhenAnyValue(x => x.FahrenheitEnabled).Skip(1).Subscribe(b => settingsService.SetSetting("SettingFahrenheitEnabled", b));
            this.WhenAnyValue(x => x.ShowAnimalName).Skip(1).Subscribe(b => settingsService.SetSetting("SettingShowAnimalName", b));
            this.WhenAnyValue(x => x.ShowActivityOnActivityChart).Skip(1).Subscribe(b => settingsService.SetSetting("SettingShowActivityOnActivityChart", b));

            // The list must exist before the builder calls below, since each one adds to it; the
            // call order fixes the group order: General, Groups, Heat, Health, then the
            // permission-gated groups.
            ManagementSettings = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
            ManagementSettings_General();
            ManagementSettings_Groups();
            ManagementSettings_Heat();
            ManagementSettings_Health();
            ManagementSettings_FertilityInsights(security);
            ManagementSettings_Nutrition(security);

            // The action is empty, so executing the command runs no code of its own here; any
            // effect comes from whatever observes its execution.
            NavigateToNotificationSettings = ReactiveCommand.Create(() => { });
        }

        /// <summary>
        /// The cast truncates toward zero before the test, so 1.5 shows On while 0.9, 0 and any
        /// negative value show Off.
        /// </summary>
        private static string DoubleToYesNo(double value)
        {
            return (int)value > 0 ? Translations.On : Translations.Off;
        }

        /// <summary>
        /// Zero and above are formatted with at most one decimal, so 14 gives "14" and 2.5 gives
        /// "2.5"; any negative value, such as the -1 defaults used below, shows Off. NaN passes the
        /// check and is formatted rather than shown as Off.
        /// </summary>
        private static string DoubleToString(double value)
        {
            return !(value < 0) ? $"{value:0.#}" : Translations.Off;
        }

        /// <summary>
        /// Treats the stored text as a resource key and falls back to the raw text when the
        /// translations have no entry for it.
        /// </summary>
        private static string LocalizedString(string value)
        {
            return Translations.ResourceManager.GetString(value) ?? value;
        }

        /// <summary>
        /// Shorthand for settings in the CowMgr category, which most rows on this page use.
        /// </summary>
        private static KeyValuePair<string, string> CreateSettingKeyValue(SettingsTypes setting, double @default, Func<double, string> converter)
        {
            return CreateSettingKeyValue(SettingsCategories.CowMgr, setting, @default, converter);
        }

        private static KeyValuePair<string, string> CreateSettingKeyValue(SettingsCategories category, SettingsTypes setting, double @default, Func<double, string> converter)
        {
            return new KeyValuePair<string, string>(setting.GetDescription(), converter(SettingsUtil.GetSetting(category, setting, @default)));
        }

        /// <summary>
        /// Variant for settings held as text, used with LocalizedString so the stored word is shown
        /// translated.
        /// </summary>
        private static KeyValuePair<string, string> CreateSettingKeyValue(SettingsCategories category, SettingsTypes setting, string @default, Func<string, string> converter)
        {
            return new KeyValuePair<string, string>(setting.GetDescription(), converter(SettingsUtil.GetSetting(category, setting, @default)));
        }

        private void ManagementSettings_General()
        {
            // This group holds a single row, formatted as a number.
            ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(
                Translations.General,
                new List<KeyValuePair<string, string>>
                {
                    CreateSettingKeyValue(SettingsTypes.GroupChangeAffectsAlertPeriod, 2d, DoubleToString),
                })
            );
        }

        private void ManagementSettings_FertilityInsights(SecurityPageModel security)
        {
            // The permission is matched by the enum member's name as a string; without it the
            // whole group is left out rather than shown empty.
            if (security.Permissions.Contains(Permissions.FertilityInsights.ToString()))
            {
                ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(
                    Translations.FertilityInsights,
                    new List<KeyValuePair<string, string>>
                    {
                        CreateSettingKeyValue(SettingsCategories.FertilityInsights, SettingsTypes.CowAvgCycluslenght, 21d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.FertilityInsights, SettingsTypes.CowRangeCycluslenght, 5d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.FertilityInsights, SettingsTypes.YoungAvgCycluslenght, 20d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.FertilityInsights, SettingsTypes.YoungRangeCycluslenght, 4d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.FertilityInsights, SettingsTypes.MinimumNoOfDaysInLactationToShowCow, 14d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.FertilityInsights, SettingsTypes.MinimumNoOfDaysInLactationToShowHeifer, 14d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.FertilityInsights, SettingsTypes.MinAgeFertilityInsights, 10d, DoubleToString),
                    })
                );
            }
        }

        private void ManagementSettings_Nutrition(SecurityPageModel security)
        {
            // One permission gates all three nutrition groups, whose headings join two
            // translations with " - ".
            if (security.Permissions.Contains(Permissions.VoedingGroepsoverzicht.ToString()))
            {
                // All four targets default to -1, which DoubleToString shows as Off until a value
                // of zero or more is stored.
                ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(
                    Translations.Nutrition + " - " + Translations.BehaviourAroundEvent,
                    new List<KeyValuePair<string, string>>
                    {
                        CreateSettingKeyValue(SettingsCategories.Nutrition, SettingsTypes.TargetEatingCalving, -1d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.Nutrition, SettingsTypes.TargetRuminatingCalving, -1d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.Nutrition, SettingsTypes.TargetEatingDry, -1d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.Nutrition, SettingsTypes.TargetRuminatingDry, -1d, DoubleToString),
                    })
                );
                // These suspend settings go through DoubleToString rather than DoubleToYesNo, so
                // the default of 1 shows as "1" and not On.
                ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(
                    Translations.Nutrition + " - " + Translations.GroupAlert,
                    new List<KeyValuePair<string, string>>
                    {
                        CreateSettingKeyValue(SettingsCategories.GroupAlerts, SettingsTypes.SuspendGroupSick, 1d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.GroupAlerts, SettingsTypes.SuspendGroupStress, 1d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.GroupAlerts, SettingsTypes.SuspendHeatStress, 1d, DoubleToString),
                        CreateSettingKeyValue(SettingsCategories.GroupAlerts, SettingsTypes.SuspendHeatIntake, 1d, DoubleToString),
                    })
                );
                // A one-row group read from its own TransitionAlerts category.
                ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(
                    Translations.Nutrition + " - " + Translations.TransitionAlerts,
                    new List<KeyValuePair<string, string>>
                    {
                        CreateSettingKeyValue(SettingsCategories.TransitionAlerts, SettingsTypes.SuspendTransitionAlerts, 1d, DoubleToString),
                    })
                );
            }
        }

        private void ManagementSettings_Groups()
        {
            // All five rows use the CowMgr shorthand and plain number formatting; for example, the
            // close-up default of 266 shows as "266".
            ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(Translations.Groups,
                new List<KeyValuePair<string, string>>
                {
                    CreateSettingKeyValue(SettingsTypes.VerseKoeienMaxDil, 21d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.OpenJongveeMinLeeftijd, 14d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.OpenKoeienMinDil, 40d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.OpenKoeienMaxDil, 200d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.CloseUpKoeienMinDagenDrachtig, 266d, DoubleToString),
                }));
        }

        private void ManagementSettings_Health()
        {
            // This group mixes sources: the first row is read from the NoHealthAlert category, the
            // last is a text setting from CowMgr whose default "Off" is passed through
            // LocalizedString, and the rest are CowMgr numbers, one shown as On/Off.
            ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(Translations.HealthAlerts,
                new List<KeyValuePair<string, string>>
                {
                    CreateSettingKeyValue(SettingsCategories.NoHealthAlert, SettingsTypes.NoHealthAlertInsideWaitingPeriodLinking, -1d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.GeenGezondheidVerdacht, 0d, DoubleToYesNo),
                    CreateSettingKeyValue(SettingsTypes.MinSuspiciousHealthDurationM, 0d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.MinSuspiciousHealthDurationD, 0d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.MinSuspiciousHealthDurationY, 0d, DoubleToString),
                    CreateSettingKeyValue(SettingsCategories.CowMgr, SettingsTypes.SensitivityHealthAlertsDryCows, "Off", LocalizedString),
                })
            );
        }

        private void ManagementSettings_Heat()
        {
            // Flag rows use DoubleToYesNo with a default of 0, so they show Off unless a value of
            // at least 1 is stored; number rows defaulting to -1 also show Off, while the waiting
            // periods default to 14; rows appear in the order listed.
            ManagementSettings.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(Translations.HeatAlerts,
                new List<KeyValuePair<string, string>>
                {
                    CreateSettingKeyValue(SettingsTypes.GeenTochtAlsBewustGust, 0d, DoubleToYesNo), // SettingsCategories.CowMgr by default
                    CreateSettingKeyValue(SettingsTypes.GeenTochtBinnenWachtperiodeAfkalvenKoe, 14d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.GeenTochtBinnenWachtperiodeAfkalvenVaars, 14d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.GeenTochtAlsJongerDanJongvee, -1d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.NoHeatAlertsAfterInseminationOrHeatEventM, -1d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.NoHeatAlertsAfterInseminationOrHeatEventY, -1d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.ShowHeatAlertsForPregnantM, 0d, DoubleToYesNo),
                    CreateSettingKeyValue(SettingsTypes.GeenTochtNaVervalPeriodeDrachtigMelkvee, -1d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.ShowHeatAlertsForPregnantY, 0d, DoubleToYesNo),
                    CreateSettingKeyValue(SettingsTypes.GeenTochtNaVervalPeriodeDrachtigJongvee, -1d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.GeenTochtBinnenWachtperiodeKoppelen, -1d, DoubleToString),
                    CreateSettingKeyValue(SettingsTypes.GeenTochtOpkomend, 0d, DoubleToYesNo),
                    CreateSettingKeyValue(SettingsTypes.GeenTochtVerdacht, 0d, DoubleToYesNo),
                    CreateSettingKeyValue(SettingsTypes.ShowHeatAlertsForDry, 0d, DoubleToYesNo),
                })
            );
        }

    }
}
