/*
 * Shows a demo-only popup whose title, body text and image depend on the bound alert type and the
 * current app language. Changing AlertType rebuilds the popup through OnPropertyChanged and
 * UpdatePopup, and the close button hides it by resetting the type to None. The popup appears only
 * in demo mode with a non-blank text and a real alert type.
 */
using BradaRio.Demo;
using BradaRio.Translations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoPopupAlerts : ContentView
    {
        /// <summary>
        /// Its default binding mode is one-way, and UpdatePopup overwrites this value with the
        /// translated body for each alert type.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(DemoPopupAlerts), null, BindingMode.OneWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The default is None, which keeps the popup hidden, and the binding is two-way so the
        /// reset in CloseButton_Clicked can flow back to a bound source.
        /// </summary>
        public static readonly BindableProperty AlertTypeProperty = BindableProperty.Create(
            nameof(AlertType),
            typeof(AlertType),
            typeof(AlertButton),
            AlertType.None,
            BindingMode.TwoWay);

        public AlertType AlertType
        {
            get => (AlertType)GetValue(AlertTypeProperty);
            set => SetValue(AlertTypeProperty, value);
        }

        public DemoPopupAlerts()
        {
            InitializeComponent();
            // Runs once with the default None type, so the view starts hidden until a binding sets
            // a type.
            UpdatePopup();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only AlertType triggers a rebuild, so the assignments to Text inside UpdatePopup do
            // not re-enter it.
            if (propertyName == nameof(AlertType))
            {
                UpdatePopup();
            }
        }

        private void CloseButton_Clicked(object sender, System.EventArgs e)
        {
            IsVisible = false;
            Text = string.Empty;
            // This change reruns UpdatePopup through OnPropertyChanged, and that pass sets
            // IsVisible to false because the type is None.
            AlertType = AlertType.None;
        }

        private void UpdatePopup()
        {
            string lang;
            // Any language name other than these two falls back to English.
            switch (Translations.Translations.ThisLanguage)
            {
                case "Nederlands": lang = "nl"; break;
                case "Deutsch": lang = "de"; break;
                default: lang = "en";break;
            }

            string alertKind;
            switch (AlertType)
            {
                case AlertType.Heat:
                    Title.Text = Translations.Translations.HeatAlert;
                    Text = Translations.Translations.DemoPopupHeatAlerts;
                    alertKind = "Heat";
                    break;
                case AlertType.Health:
                    Title.Text = Translations.Translations.HealthAlert;
                    Text = Translations.Translations.DemoPopupHealthAlerts;
                    alertKind = "Health";
                    break;
                case AlertType.TransitionAlert:
                    Title.Text = Translations.Translations.TransitionAlerts;
                    Text = Translations.Translations.DemoPopupTransitionAlerts;
                    alertKind = "Transition";
                    break;
                case AlertType.Group:
                    Title.Text = Translations.Translations.GroupAlerts;
                    Text = Translations.Translations.DemoPopupGroupAlerts;
                    alertKind = "Group";
                    break;
                default:
                    Title.Text = "??";
                    Text = "??";
                    alertKind = "??";
                    break;
            }
            // For example, Heat with Deutsch gives "demoPopupHeat_de.png".
            AlertImage.Source = "demoPopup"+alertKind+"_"+lang+".png";
            
            IsVisible = DemoState.DemoMode && !string.IsNullOrWhiteSpace(Text) && AlertType != AlertType.None;
        }
    }
}
