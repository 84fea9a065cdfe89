/*
 * Shows one bound GroupAlertModel as a tappable tile. Setting GroupAlert raises the view's
 * PropertyChanged event, and the handler added in the constructor routes that to ReloadData.
 * ReloadData either clears the labels, image and frame color or fills them from the model. Taps
 * reach TouchCommand, which forwards this view to the bound Command when that command can execute.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BradaRio.Models;
using BradaRio.Utilities;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupAlertButton : ContentView
	{
		/// <summary>
		/// No propertyChanged callback is given, so changes are picked up through the view's own
		/// PropertyChanged event instead.
		/// </summary>
		public static readonly BindableProperty GroupAlertProperty = BindableProperty.Create(
			"GroupAlert",
			typeof(GroupAlertModel),
			typeof(GroupAlertButton),
            propertyChanged: null
		);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(ICommand),
            typeof(AlertButton),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null
        );

        /// <summary>
        /// Gets or sets the alert.
        /// </summary>
        /// <value>The alert.</value>
        public GroupAlertModel GroupAlert
		{
			set { SetValue(GroupAlertProperty, value); }
			get { return (GroupAlertModel)GetValue(GroupAlertProperty); }
		}

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Caches the last source given to AlertImage so that reloading with the same image string
        /// skips resetting Source; Clear passes null, which differs from this empty start value, so
        /// the image is still reset.
        /// </summary>
        string _prevAlertImg = string.Empty;

        /// <summary>
        /// Write-only setter; assigning a value equal to the cached one does nothing.
        /// </summary>
        string CurrentAlertImage
        {
            set
            {
                if (_prevAlertImg != value)
                {
                    AlertImage.Source = value;
                    _prevAlertImg = value;
                }
            }
        }

        public ICommand TouchCommand { get; set; }

        /// <summary>
        /// Inital setup
        /// </summary>
        public GroupAlertButton()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, so property changes made while the XAML loads
            // do not trigger ReloadData.
            PropertyChanged += HandleProperyChange;

            // This view itself is passed to CanExecute and Execute, so the bound command receives
            // the whole control, including its GroupAlert.
            TouchCommand = new Command(() =>
            {
                if (Command != null && Command.CanExecute(this))
                {
                    Command.Execute(this);
                }

                return;
            });
        }

        void HandleProperyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == GroupAlertProperty.PropertyName)
            {
                ReloadData();
            }
        }

        /// <summary>
        /// Clear the bound data from the control
        /// </summary>
        void Clear()
        {
            AlertDateTime.Text = string.Empty;
            CurrentAlertImage = null;
            AlertText.Text = string.Empty;
            AlertDuration.Text = string.Empty;
            // A light grey background marks a tile with no alert bound.
            myFrame.BackgroundColor = Color.FromRgb(211, 211, 211);
        }

        /// <summary>
        /// Loads the data from the bound alert.
        /// </summary>
        void ReloadData()
        {
            if (GroupAlert == null)
            {
                Clear();
            }
            else
            {
                FormatGroupAlert();
            }
        }

        void FormatGroupAlert()
		{
            if (GroupAlert != null)
            {
                CurrentAlertImage = GroupAlert.Image;
                // The format gives a two-digit day, an abbreviated month and a 12-hour time with
                // an AM/PM marker.
                AlertDateTime.Text = DateTimeExtensions.ToLocalTimeWrapper(GroupAlert.LastAlertDate).ToString("dd/MMM hh:mm tt") ?? string.Empty;
                AlertText.Text = GroupAlert.GroupAlertsTypeLocalized;
                // The duration gets an "h" suffix, so 3 is shown as "3h".
                AlertDuration.Text = (GroupAlert.Duration.ToString() ?? string.Empty) + "h";

                myFrame.BackgroundColor = GroupAlert.BackGroundColor;
                // The chained assignment gives all three labels the model's text color.
                AlertDateTime.TextColor = AlertText.TextColor = AlertDuration.TextColor = GroupAlert.TextColor;
			}
		}
	}
}
