/*
 * Backs a dialog that snoozes, removes or reactivates one alert, identified by its id and type.
 * The constructor fills the title, validity and remark from the requested action, reading stored
 * values from the local database when reactivating. It then builds one command that calls the
 * matching alert service method based on the Action string. IsActionSucceeded reports the outcome:
 * null while the command runs, true on success or in demo mode, and false with ErrorMessage set on
 * failure. Visibility of the OK button and the action selection is recomputed from Action and the
 * snooze validity.
 */
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using BradaRio.Helpers;
using BradaRio.Demo;
using BradaRio.Enums;

namespace BradaRio.ViewModels
{
    public class RemoveOrReactivateAlertViewModel : ReactiveObject
    {
        readonly long _alertId;
        readonly AlertType _alertType;

        string _Title;
        public string Title { get => _Title; set => this.RaiseAndSetIfChanged(ref _Title, value); }

        string _Action;
        public string Action { get => _Action; set => this.RaiseAndSetIfChanged(ref _Action, value); }

        int _SnoozingHours;
        public int SnoozingHours { get => _SnoozingHours; set => this.RaiseAndSetIfChanged(ref _SnoozingHours, value); }

        bool _SnoozingHoursIsValid;
        public bool SnoozingHoursIsValid { get => _SnoozingHoursIsValid; set => this.RaiseAndSetIfChanged(ref _SnoozingHoursIsValid, value); }

        string _ValidAlert;
        public string ValidAlert { get => _ValidAlert; set => this.RaiseAndSetIfChanged(ref _ValidAlert, value); }

        string _Remark;
        public string Remark { get => _Remark; set => this.RaiseAndSetIfChanged(ref _Remark, value); }

        bool _ShowOkButton;
        public bool ShowOkButton { get => _ShowOkButton; set => this.RaiseAndSetIfChanged(ref _ShowOkButton, value); }

        bool _ShowValidAlertInput;
        public bool ShowValidAlertInput { get => _ShowValidAlertInput; set => this.RaiseAndSetIfChanged(ref _ShowValidAlertInput, value); }

        bool? _IsActionSelectionVisible;
        public bool? IsActionSelectionVisible { get => _IsActionSelectionVisible; set => this.RaiseAndSetIfChanged(ref _IsActionSelectionVisible, value); }

        bool? _IsActionSucceeded;
        public bool? IsActionSucceeded { get => _IsActionSucceeded; set => this.RaiseAndSetIfChanged(ref _IsActionSucceeded, value); }

        public ReactiveCommand<Unit, Unit> RemoveOrReactivateAlertCommand { get; private set; }

        public string ErrorMessage { get; private set; }

        public RemoveOrReactivateAlertViewModel(long? alertId, AlertType alertType, ActionAlerts action)
        {
            // The default snooze length, used unless the view changes it before execution.
            SnoozingHours = 12;

            // Outside demo mode, a null id ends construction here with IsActionSucceeded false, so
            // the command is never created and stays null; in demo mode, id 0 is used instead.
            if (alertId == null)
            {
                if (DemoState.DemoMode)
                {
                    alertId = 0;
                }
                else
                {
                    IsActionSucceeded = false;
                    ErrorMessage = "AlertId is empty";
                    return;
                }
            }

            _alertId = alertId.Value;
            _alertType = alertType;

            InitiateValues(action);

            RemoveOrReactivateAlertCommand = RemoveOrReactivateAlert();

            RemoveOrReactivateAlertCommand.ThrownExceptions.Subscribe(HandleException());

            this.WhenAnyValue(model => model.Action)
                .Subscribe(v =>
                {
                    IsActionSelectionVisible = action == ActionAlerts.Delete || action == ActionAlerts.Snooze;
                });

            // OK is shown for delete and reactivate, and for snooze only when the hours are valid;
            // for example, Action Snooze with SnoozingHoursIsValid false hides it.
            this.WhenAnyValue(model => model.SnoozingHoursIsValid, model => model.Action)
                .Subscribe(v =>
                {
                    ShowOkButton = Action == ActionAlerts.Delete.ToString()
                                    || Action == ActionAlerts.Reactivate.ToString()
                                    || (Action == ActionAlerts.Snooze.ToString() && SnoozingHoursIsValid);
                });

            ShowOkButton = true;
            // The validity input is hidden in demo mode.
            ShowValidAlertInput = !DemoState.DemoMode;
        }

        void InitiateValues(ActionAlerts action)
        {
            Action = action.ToString();
            Title = action == ActionAlerts.Reactivate ? Translations.Translations.Reactivate : Translations.Translations.RemoveAlert;

            // On reactivation, the previous answers for this alert are restored from the local
            // table by id and by type as a string; if no row is stored, both fields keep their
            // current values.
            if (action == ActionAlerts.Reactivate)
            {
                var alertType = _alertType.ToString();

                var alert = Database.Connection.Table<ActionAlertModel>()
                    .FirstOrDefault(aa => aa.AlertId == _alertId && aa.AlertType == alertType);

                if (alert != null)
                {
                    ValidAlert = alert.ValidAlert.ToString();
                    Remark = alert.Remark;
                }
            }
            else
            {
                // Other actions start with an empty validity and remark.
                ValidAlert = default;
                Remark = default;
            }
        }

        ReactiveCommand<Unit, Unit> RemoveOrReactivateAlert()
        {
            async Task ExecuteAction(System.Threading.CancellationToken _)
            {
                // Demo mode reports success without calling any service.
                if (DemoState.DemoMode)
                {
                    IsActionSucceeded = true;
                    return;
                }

                // Resetting first makes the property change again on a repeated run, because
                // RaiseAndSetIfChanged notifies only when the value differs.
                IsActionSucceeded = default;
                ErrorMessage = null;

                // Blank text means no validity answer; any other text must parse as True or False
                // (case-insensitive), otherwise bool.Parse throws and the command fails through
                // HandleException.
                bool? validAlert = !string.IsNullOrWhiteSpace(ValidAlert) ? bool.Parse(ValidAlert) : default(bool?);

                var actionAlertService = Locator.Current.GetService<IActionAlertService>();
                // Any Action string other than Snooze or Delete is treated as reactivation.
                if (Action == ActionAlerts.Snooze.ToString())
                {
                    await actionAlertService.SnoozeAlertAsync(_alertId, _alertType.ToString(), Remark, SnoozingHours, validAlert);
                }
                else if (Action == ActionAlerts.Delete.ToString())
                {
                    await actionAlertService.RemoveAlertAsync(_alertId, _alertType.ToString(), Remark, validAlert);
                }
                else
                {
                    //Reactivate
                    await actionAlertService.ReactivateAlertAsync(_alertId, _alertType.ToString(), Remark, validAlert);
                }

                IsActionSucceeded = true;
            }
            return ReactiveCommand.CreateFromTask(ExecuteAction);
        }

        /// <summary>
        /// Builds the failure handler: an API error with a readable message shows that message,
        /// while anything else is logged, passed to the shared handler and replaced by the generic
        /// removal failure text; in every case IsActionSucceeded becomes false.
        /// </summary>
        Action<Exception> HandleException() => (exception) =>
        {
            if (exception is Refit.ApiException ex)
            {
                ErrorMessage = ex.ToErrorMessage();

                if (string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    this.Log().Warn("ApiException in RemoveAlert ");
                    ApiExceptionHandler.HandleException(exception);

                    ErrorMessage = Translations.Translations.RemoveAlertFailed;
                }
            }
            else
            {
                this.Log().Warn("Exception in RemoveAlert");
                ApiExceptionHandler.HandleException(exception);

                ErrorMessage = Translations.Translations.RemoveAlertFailed;
            }

            IsActionSucceeded = false;
        };
    }
}
