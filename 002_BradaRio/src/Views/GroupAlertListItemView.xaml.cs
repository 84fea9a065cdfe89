/*
 * A Xamarin.Forms grid row that shows one group alert. When its GroupAlert bindable property
 * changes, the view's own PropertyChanged handler refills the labels named in the XAML, or blanks
 * them all when the value is null. Command is stored through its bindable property for use by
 * bindings.
 */
using System.Windows.Input;
using BradaRio.Models;
using BradaRio.Translations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupAlertListItemView : Grid
    {
        /// <summary>
        /// No propertyChanged callback is given, so label refreshes come from the PropertyChanged
        /// subscription made in the constructor.
        /// </summary>
        public static readonly BindableProperty GroupAlertProperty = BindableProperty.Create(
            nameof(GroupAlert),
            typeof(GroupAlertModel),
            typeof(GroupAlertListItemView),
            propertyChanged: null);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(GroupAlertListItemView),
            null);

        public GroupAlertModel GroupAlert
        {
            get => (GroupAlertModel)GetValue(GroupAlertProperty);
            set => SetValue(GroupAlertProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public GroupAlertListItemView()
        {
            InitializeComponent();
            // Subscribing after InitializeComponent means the named labels already exist when the
            // first GroupAlert change reaches ReloadData.
            this.PropertyChanged += HandleProperyChange;
        }

        private void HandleProperyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only GroupAlert changes trigger a reload; changes to Command or layout properties
            // are ignored.
            if (e.PropertyName == nameof(GroupAlert))
            {
                ReloadData();
            }
        }

        /// <summary>
        /// Resets every label, including the first and fourth rows that ReloadData never fills.
        /// </summary>
        private void Clear()
        {
            GroupName.Text = string.Empty;
            FirstRowLeft.Text = string.Empty;
            FirstRowRight.Text = string.Empty;
            SecondRowLeft.Text = string.Empty;
            SecondRowRight.Text = string.Empty;
            ThirdRowLeft.Text = string.Empty;
            ThirdRowRight.Text = string.Empty;
            FourthRowLeft.Text = string.Empty;
            FourthRowRight.Text = string.Empty;
        }

        private void ReloadData()
        {
            if (GroupAlert == null)
            {
                Clear();
                return;
            }

            // The first and fourth row labels are left untouched, and the group name is null when
            // Group is null.
            GroupName.Text = GroupAlert.Group?.Name;
            SecondRowLeft.Text = Translations.Translations.AmountAnimals;
            SecondRowRight.Text = GroupAlert.AnimalCount.ToString();
            ThirdRowLeft.Text = Translations.Translations.Chewing;
            ThirdRowRight.Text = GroupAlert.ChewingMinutes.ToString();
        }
    }
}
