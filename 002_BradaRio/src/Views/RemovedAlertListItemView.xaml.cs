/*
 * Shows one snoozed or removed action alert as a list row. Setting the bindable ActionAlert raises
 * PropertyChanged, and the handler refills the labels from the model, or blanks them when it is
 * null. The rows show the animal number, the snooze or removal state with the snooze end, validity
 * with the remark, and the creation time. The alert button receives the chart command, the parsed
 * alert type and the animal, while TouchCommand sends the button's animal to the cow-detail
 * command.
 */
using System;
using System.ComponentModel;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemovedAlertListItemView : Grid
    {
        /// <summary>
        /// The name "ActionAlert" registered here is the string HandleProperyChange matches, so
        /// both must change together.
        /// </summary>
        public static readonly BindableProperty ActionAlertProperty = BindableProperty.Create("ActionAlert", typeof(ActionAlertModel), typeof(RemovedAlertListItemView), null, BindingMode.TwoWay);

        public ActionAlertModel ActionAlert
        {
            get { return (ActionAlertModel)GetValue(ActionAlertProperty); }
            set { SetValue(ActionAlertProperty, value); }
        }

        public static readonly BindableProperty NavigateToCowDetailCommandProperty = BindableProperty.Create("NavigateToCowDetailCommand", typeof(System.Windows.Input.ICommand), typeof(RemovedAlertListItemView), null, BindingMode.TwoWay);

        public System.Windows.Input.ICommand NavigateToCowDetailCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(NavigateToCowDetailCommandProperty); }
            set { SetValue(NavigateToCowDetailCommandProperty, value); }
        }

        public static readonly BindableProperty NavigateToChartCommandProperty = BindableProperty.Create("NavigateToChartCommand", typeof(System.Windows.Input.ICommand), typeof(RemovedAlertListItemView), null, BindingMode.TwoWay);

        public System.Windows.Input.ICommand NavigateToChartCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(NavigateToChartCommandProperty); }
            set { SetValue(NavigateToChartCommandProperty, value); }
        }

        /// <summary>
        /// Plain property rather than bindable; the constructor sets it once.
        /// </summary>
        public System.Windows.Input.ICommand TouchCommand { get; set; }

        public RemovedAlertListItemView()
        {
            InitializeComponent();

            PropertyChanged += HandleProperyChange;

            // NavigateToCowDetailCommand is read when the command runs, not here, so a binding
            // that arrives after construction is still used.
            TouchCommand = new Command(() => NavigateToCowDetailCommand.Execute(AlertButton?.Animal));
        }

        private void HandleProperyChange(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the Grid, such as layout ones, are ignored.
            if (e.PropertyName == "ActionAlert")
            {
                ReloadData();
            }
        }

        /// <summary>
        /// Only the labels are blanked; AlertButton keeps whatever command, type and animal it last
        /// received.
        /// </summary>
        private void Clear()
        {
            AnimalNr.Text = string.Empty;
            FirstRowLeft.Text = string.Empty;
            FirstRowRight.Text = string.Empty;
            SecondRowLeft.Text = string.Empty;
            SecondRowRight.Text = string.Empty;
            ThirdRowLeft.Text = string.Empty;
            ThirdRowRight.Text = string.Empty;
        }

        private void ReloadData()
        {
            if (ActionAlert == null)
            {
                Clear();
                return;
            }

            AnimalNr.Text = ActionAlert.Animal?.AnimalNr.ToString();
            // Action is compared with the enum's name as a string, so any other value, including
            // null, shows Removed.
            FirstRowLeft.Text = ActionAlert.Action == ActionAlerts.Snooze.ToString() ? Translations.Translations.Snoozed : Translations.Translations.Removed;
            // The 12-hour pattern gives, for example, "05/Mar 02:30 PM" after conversion to local
            // time.
            FirstRowRight.Text = ActionAlert.Action == ActionAlerts.Snooze.ToString() && ActionAlert.SnoozeEnd.HasValue ? ActionAlert.SnoozeEnd.Value.ToLocalTimeWrapper().ToString("dd/MMM hh:mm tt") : string.Empty;

            // A null ValidAlert joins two translations into "Valid: Unknown" rather than picking
            // one.
            SecondRowLeft.Text = ActionAlert?.ValidAlert == null ? Translations.Translations.Valid + ": " + Translations.Translations.Unknown : ActionAlert.ValidAlert.Value ? Translations.Translations.Valid : Translations.Translations.NotValid;
            SecondRowRight.Text = ActionAlert.Remark;

            ThirdRowLeft.Text = Translations.Translations.DateCreated;
            ThirdRowRight.Text = ActionAlert.DateCreated.ToLocalTimeWrapper().ToString("dd/MMM hh:mm tt");

            // An unparsable or null AlertType string falls back to None, so the button always gets
            // a defined type.
            if(!Enum.TryParse(ActionAlert.AlertType, out AlertType alertType))
            {
                alertType = AlertType.None;
            }

            AlertButton.Command = NavigateToChartCommand;
            AlertButton.AlertType = alertType;
            AlertButton.Animal = ActionAlert.Animal;
        }
    }
}
