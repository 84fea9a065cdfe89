/*
 * Shows one animal alert as a tappable card. When the Animal bindable property changes, ReloadData
 * picks the action button's image and command, reads the snooze permission from the authorization
 * service, resets the visuals, and then fills them in for a health, heat or transition alert
 * chosen by AlertType. Each Format method sets the labels, image, frame colour and
 * CurrentAlertType, and asks for the action button to be shown; AlertId is then read from
 * CurrentAlertType. Tapping runs Command with this control as its parameter, and the action button
 * pushes a RemoveOrReactivateAlertPage holding a fresh copy of this control.
 */
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using Splat;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Command = Xamarin.Forms.Command;
using DateTimeExtensions = BradaRio.Utilities.DateTimeExtensions;

namespace BradaRio.Views
{
	public partial class AlertButton : ContentView
	{
		#region Properties

		/// <summary>
		/// Bound two-way; TouchCommand runs it with the control itself as the parameter, so
		/// handlers can read Animal, AlertId and CurrentAlertType from it.
		/// </summary>
		public static readonly BindableProperty CommandProperty =
				BindableProperty.Create("Command", typeof(ICommand), typeof(AlertButton), null, BindingMode.TwoWay);

		public static readonly BindableProperty AlertTypeProperty =
				BindableProperty.Create("AlertType", typeof(AlertType), typeof(AlertButton), AlertType.Any, BindingMode.OneWay);

		/// <summary>
		/// Only a change of this property triggers ReloadData, so AlertType and ActionAlert must be
		/// set before Animal to take effect.
		/// </summary>
		public static readonly BindableProperty AnimalProperty =
				BindableProperty.Create("Animal", typeof(AnimalModel), typeof(AlertButton), null);

		/// <summary>
		/// Decides in ReloadData whether the action button snoozes (Delete) or restores
		/// (Reactivate) the alert.
		/// </summary>
		public static readonly BindableProperty ActionAlertProperty =
				BindableProperty.Create("ActionAlert", typeof(ActionAlerts), typeof(AlertButton), ActionAlerts.Delete, BindingMode.OneWay);

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public AnimalModel Animal
		{
			get => (AnimalModel)GetValue(AnimalProperty);
			set => SetValue(AnimalProperty, value);
		}

		public AlertType AlertType
		{
			get => (AlertType)GetValue(AlertTypeProperty);
			set => SetValue(AlertTypeProperty, value);
		}

		public ActionAlerts ActionAlert
		{
			get => (ActionAlerts)GetValue(ActionAlertProperty);
			set => SetValue(ActionAlertProperty, value);
		}

		/// <summary>
		/// Starts empty, so the first real image is always applied; afterwards Source is only
		/// reassigned when the name differs.
		/// </summary>
		private string _prevAlertImg = string.Empty;

		private void SetCurrentAlertImage(string value)
		{
			if (_prevAlertImg != value)
			{
				AlertImage.Source = value;
				_prevAlertImg = value;
			}
		}

		/// <summary>
		/// Follows the type actually displayed, not the requested AlertType; for the listed types
		/// Animal and its Alert or TransitionAlert must be non-null.
		/// </summary>
		public long? AlertId
		{
			get
			{
				switch (CurrentAlertType)
				{
					case AlertType.Health:
					case AlertType.HealthV2:
						return Animal.Alert.LatestHealthAlertId;
					case AlertType.Heat:
						return Animal.Alert.LatestHeatAlertId;
					case AlertType.TransitionAlert:
						return Animal.TransitionAlert.Id;
					default:
						return null;
				}
			}
		}

		/// <summary>
		/// None after FormatAlertDefaults until one of the Format methods succeeds.
		/// </summary>
		public AlertType CurrentAlertType { get; private set; }
		public ICommand TouchCommand { get; set; }
		public ICommand ActionAlertButtonCommand { get; set; }
		public string ActionAlertImageSource { get; set; }

		private bool _showActionAlertButton;
		private bool _hasPermissionSnoozeAlerts;
		public bool ShowActionAlertButton
		{
			get => _showActionAlertButton;
			// Visible only when both requested and permitted; the permission flag is refreshed
			// only in ReloadData, so before the first reload the button stays hidden.
			set => frameActionAlertButton.IsVisible = (_showActionAlertButton = (value && _hasPermissionSnoozeAlerts));
		}
		#endregion Properties

		#region Constructor

		public AlertButton()
		{
			InitializeComponent();
			PropertyChanged += HandleProperyChange;

			// Does nothing when no command is bound or it refuses this control as its parameter.
			TouchCommand = new Command(() =>
			{
				if (Command != null && Command.CanExecute(this))
				{
					System.Diagnostics.Debug.WriteLine($"CowIU:{Animal.Id} FarmId:{Animal.Group} executed button command");
					Command.Execute(this);
				}
			});

			// Matches the default ActionAlert of Delete, so the button works before any Animal is
			// assigned.
			ActionAlertImageSource = "snooze.png";
			ActionAlertButtonCommand = NavigateToRemoveOrReactivateAlertPage(ActionAlerts.Delete);
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		/// The command reads AlertType, Animal and Command when it runs, not when it is created. In
		/// the copy, AlertType is assigned before Animal, so the copy's own reload formats the same
		/// type. ShowActionAlertButton comes last and overrides what that reload set. ActionAlert
		/// is not copied, so the copy keeps the Delete default.
		/// </summary>
		private ICommand NavigateToRemoveOrReactivateAlertPage(ActionAlerts action)
		{
			return new Command(() =>
			{
				System.Diagnostics.Debug.WriteLine($"CowIU:{Animal.Id} FarmId:{Animal.Group} executed navigate to {action} command");

				Device.BeginInvokeOnMainThread(async () =>
				{
					// Navigation happens only when the main page is a MasterDetailHomePage;
					// otherwise the tap is ignored.
					if (Application.Current.MainPage is MasterDetailHomePage MasterDetailHomePage)
					{
						var CurrentAlert = new AlertButton()
						{
							AlertType = AlertType,
							Animal = Animal,
							Command = Command,
							ShowActionAlertButton = false //Disable Snooze button
						};

						System.Diagnostics.Debug.WriteLine($"Navigating from Farm Page to {action} Alert with animal {Animal}.");
						await MasterDetailHomePage.Detail.Navigation.PushAsync(new RemoveOrReactivateAlertPage(CurrentAlert, action), true).ConfigureAwait(true);
					}
				});
			});
		}

		private void HandleProperyChange(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == AnimalProperty.PropertyName)
			{
				ReloadData();
			}
		}

		/// <summary>
		/// Unlike FormatAlertDefaults, this removes the image entirely and leaves the text colours
		/// and CurrentAlertType unchanged.
		/// </summary>
		private void Clear()
		{
			AlertDateTime.Text = string.Empty;
			SetCurrentAlertImage(null);
			AlertText.Text = string.Empty;
			AlertDuration.Text = string.Empty;
			GroupChangeIcon.IsVisible = false;
			myFrame.BackgroundColor = Color.FromRgb(211, 211, 211);

			ShowActionAlertButton = false;
		}

		private void ReloadData()
		{
			switch (ActionAlert)
			{
				case ActionAlerts.Delete:
					ActionAlertImageSource = "snooze.png";
					ActionAlertButtonCommand = NavigateToRemoveOrReactivateAlertPage(ActionAlerts.Delete);
					break;
				case ActionAlerts.Reactivate:
					ActionAlertImageSource = "undo.png";
					ActionAlertButtonCommand = NavigateToRemoveOrReactivateAlertPage(ActionAlerts.Reactivate);
					break;
			}

			// Read before the null check so the permission flag is current even when the card is
			// cleared; security.Permissions must be non-null.
			IAuthorizationService authorizationService = Locator.Current.GetService<IAuthorizationService>();
			SecurityPageModel security = authorizationService.CurrentSecurity;
			_hasPermissionSnoozeAlerts = security.Permissions.Contains(Permissions.SnoozeAlerts.ToString());

			if (Animal == null)
			{
				Clear();
				return;
			}

			// Resets everything first, so a type without data ends in the neutral grey state with
			// no action button.
			FormatAlertDefaults();

			var animalAlert = Animal.Alert;
			var transitionAlert = Animal.TransitionAlert;
			switch (AlertType)
			{
				case AlertType.Health:
				case AlertType.HealthV2:
					FormatHealthAlert(security, animalAlert);
					break;
				case AlertType.Heat:
					FormatHeatAlert(security, animalAlert);
					break;
				case AlertType.TransitionAlert:
					FormatTransitionAlert(transitionAlert);
					break;
				// Priority is health, then heat, then transition; for example, an alert with both
				// health and heat times shows health.
				case AlertType.Any:
					if (animalAlert != null && animalAlert.HealthAlertDateTime.HasValue)
						FormatHealthAlert(security, animalAlert);
					else if (animalAlert != null && animalAlert.HeatAlertDateTime.HasValue)
						FormatHeatAlert(security, animalAlert);
					else if (transitionAlert != null && transitionAlert.LastAlertDate.HasValue)
						FormatTransitionAlert(transitionAlert);
					break;
			}
		}

		private void FormatAlertDefaults()
		{
			AlertDuration.TextColor = AlertDateTime.TextColor = AlertText.TextColor = Color.Default;
			SetCurrentAlertImage("combo_chart.png");
			AlertDateTime.Text = string.Empty;
			AlertText.Text = string.Empty;
			AlertDuration.Text = string.Empty;
			GroupChangeIcon.IsVisible = false;
			myFrame.BackgroundColor = Color.FromRgb(211, 211, 211);
			CurrentAlertType = AlertType.None;

			ShowActionAlertButton = false;
		}

		private void FormatTransitionAlert(TransitionAlertModel transitionAlert)
		{
			if (transitionAlert != null)
			{
				AlertDuration.TextColor = AlertDateTime.TextColor = AlertText.TextColor = Color.White;
				SetCurrentAlertImage(transitionAlert.TransitionImage);
				// Shows the day, the abbreviated month and a 12-hour time, or blank when there is
				// no date.
				AlertDateTime.Text = transitionAlert.LastAlertDate?.ToLocalTimeWrapper().ToString("dd/MMM hh:mm tt") ?? string.Empty;
				AlertText.Text = Translations.Translations.AtRisk;
				// For example, 3 days is shown as "3d".
				AlertDuration.Text = $"{transitionAlert.TransitionAlertDays}d";
				GroupChangeIcon.IsVisible = false;
				myFrame.BackgroundColor = transitionAlert.TransitionAlertColor;

				CurrentAlertType = AlertType.TransitionAlert;

				ShowActionAlertButton = true;
			}
		}

		private void FormatHeatAlert(SecurityPageModel security, AlertModel alert)
		{
			if (alert != null)
			{
				SetCurrentAlertImage(alert.HeatTrendImage);
				AlertDateTime.Text = alert.HeatAlertDateTime?.ToLocalTimeWrapper().ToString("dd/MMM hh:mm tt") ?? string.Empty;
				// With FertilityInsights, a max value of 12.345, a duration of 6 and an interval
				// of 2 show as "12.3" and "6h/2d"; without it, the duration shows as "(6)". A null
				// duration leaves just "h" or "()".
				if (security.Permissions.Contains(Permissions.FertilityInsights.ToString()))
				{
					AlertText.Text = string.Format("{0:N1}", alert.HeatAlertMaxValue);
					AlertDuration.Text = (alert.HeatAlertDuration?.ToString() ?? string.Empty) + "h" + (alert.AlertInterval.HasValue ? string.Format("/{0}d", alert.AlertInterval) : string.Empty);
				}
				else
				{
					AlertText.Text = alert.HeatCurrentByMaxValue ?? "";
					AlertDuration.Text = "(" + (alert.HeatAlertDuration?.ToString() ?? string.Empty) + ")";
				}
				// The group-change icon follows the alert's own flag and is not otherwise reset.
				GroupChangeIcon.IsVisible = alert.RecentGroupChangeInHeatAlert;
				myFrame.BackgroundColor = alert.HeatAlertColor;

				CurrentAlertType = AlertType.Heat;

				ShowActionAlertButton = true;
			}
		}

		private void FormatHealthAlert(SecurityPageModel security, AlertModel alert)
		{
			if (alert != null)
			{
				SetCurrentAlertImage(alert.HealthTrendImage);
				AlertDateTime.Text = alert.HealthAlertDateTime?.ToLocalTimeWrapper().ToString("dd/MMM hh:mm tt") ?? string.Empty;
				AlertText.Text = alert.HealthAlertStatusString ?? "";
				if (security.Permissions.Contains(Permissions.FertilityInsights.ToString()))
				{
					AlertDuration.Text = (alert.HealthAlertDuration?.ToString() ?? string.Empty) + "h";
				}
				else
				{
					AlertDuration.Text = "(" + (alert.HealthAlertDuration?.ToString() ?? string.Empty) + ")";
				}
				GroupChangeIcon.IsVisible = alert.RecentGroupChangeHealthAlert;
				myFrame.BackgroundColor = alert.HealthAlertColor;
				// A null HealthAlertV2 counts as false and gives Health.
				CurrentAlertType = (alert.HealthAlertV2 != null && alert.HealthAlertV2.Value) ? AlertType.HealthV2 : AlertType.Health;

				// Only these two levels switch the text to white; other levels keep the default
				// colour set by FormatAlertDefaults.
				if (alert.HealthLevel == AlertLevel.NoMovement || alert.HealthLevel == AlertLevel.VeryIll)
				{
					AlertDuration.TextColor = AlertDateTime.TextColor = AlertText.TextColor = Color.White;
				}

				ShowActionAlertButton = true;
			}
		}
		#endregion Methods
	}
}
