/*
 * Renders one animal as a list row and keeps its labels in step with its bindable properties.
 * Every bindable property is stored by Xamarin.Forms, and a single PropertyChanged handler reacts
 * to changes in the animal, the name flag or any of the four field-type slots. ReloadData writes
 * the animal number, name, group and four caption and value pairs, and ReconfigureView shows or
 * hides each pair. The caption and the value for one slot come from two switches over the same
 * AnimalListFieldType. Tapping goes through TouchCommand, which forwards the current Animal to
 * NavigateToCowDetailCommand.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Utilities;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class AnimalListItemView
    {
        /// <summary>
        /// Each of the four field-type properties chooses what one caption and value row shows. The
        /// default None keeps that row hidden, and any change runs ReconfigureView and then
        /// ReloadData.
        /// </summary>
        public static readonly BindableProperty FirstFieldTypeProperty =
            BindableProperty.Create(propertyName: nameof(FirstFieldType), returnType: typeof(AnimalListFieldType),
                declaringType: typeof(AnimalListItemView), defaultValue: AnimalListFieldType.None,
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SecondFieldTypeProperty =
            BindableProperty.Create(propertyName: nameof(SecondFieldType), returnType: typeof(AnimalListFieldType),
                declaringType: typeof(AnimalListItemView), defaultValue: AnimalListFieldType.None,
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ThirdFieldTypeProperty =
            BindableProperty.Create(propertyName: "ThirdFieldType", returnType: typeof(AnimalListFieldType),
                declaringType: typeof(AnimalListItemView), defaultValue: AnimalListFieldType.None,
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty FourthFieldTypeProperty =
            BindableProperty.Create(propertyName: "FourthFieldType", returnType: typeof(AnimalListFieldType),
                declaringType: typeof(AnimalListItemView), defaultValue: AnimalListFieldType.None,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Setting Animal triggers ReloadData through HandleProperyChange. A null animal clears
        /// every label's text.
        /// </summary>
        public static readonly BindableProperty AnimalProperty = BindableProperty.Create(
            propertyName: nameof(Animal), returnType: typeof(AnimalModel), declaringType: typeof(AnimalListItemView),
            defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty AlertTypeProperty = BindableProperty.Create(
            propertyName: nameof(AlertType), returnType: typeof(AlertType), declaringType: typeof(AnimalListItemView),
            defaultValue: AlertType.Any, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command), returnType: typeof(ICommand), declaringType: typeof(AnimalListItemView),
            defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// TouchCommand executes this command with the current Animal as its parameter. It must
        /// therefore be bound before the row is tapped.
        /// </summary>
        public static readonly BindableProperty NavigateToCowDetailCommandProperty = BindableProperty.Create(
            propertyName: nameof(NavigateToCowDetailCommand), returnType: typeof(ICommand),
            declaringType: typeof(AnimalListItemView), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// ReloadData copies this flag onto the AnimalName label's IsVisible. A change to it
        /// reloads the row.
        /// </summary>
        public static readonly BindableProperty ShowAnimalNameProperty =
            BindableProperty.Create(propertyName: nameof(ShowAnimalName), returnType: typeof(bool),
                declaringType: typeof(AnimalListItemView), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

        public AnimalListFieldType FirstFieldType
        {
            get => (AnimalListFieldType) GetValue(FirstFieldTypeProperty);
            set => SetValue(FirstFieldTypeProperty, value);
        }

        public AnimalListFieldType SecondFieldType
        {
            get => (AnimalListFieldType) GetValue(SecondFieldTypeProperty);
            set => SetValue(SecondFieldTypeProperty, value);
        }

        public AnimalListFieldType ThirdFieldType
        {
            get => (AnimalListFieldType) GetValue(ThirdFieldTypeProperty);
            set => SetValue(ThirdFieldTypeProperty, value);
        }

        public AnimalListFieldType FourthFieldType
        {
            get => (AnimalListFieldType) GetValue(FourthFieldTypeProperty);
            set => SetValue(FourthFieldTypeProperty, value);
        }

        public AlertType AlertType
        {
            get => (AlertType) GetValue(AlertTypeProperty);
            set => SetValue(AlertTypeProperty, value);
        }

        public AnimalModel Animal
        {
            get => (AnimalModel) GetValue(AnimalProperty);
            set => SetValue(AnimalProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public ICommand NavigateToCowDetailCommand
        {
            get => (ICommand) GetValue(NavigateToCowDetailCommandProperty);
            set => SetValue(NavigateToCowDetailCommandProperty, value);
        }

        public bool ShowAnimalName
        {
            get => (bool) GetValue(ShowAnimalNameProperty);
            set => SetValue(ShowAnimalNameProperty, value);
        }

        /// <summary>
        /// This is a plain property with no change notification. The constructor assigns it once,
        /// so any binding to it reads that single Command instance.
        /// </summary>
        public ICommand TouchCommand { get; set; }

        public AnimalListItemView()
        {
            InitializeComponent();
            // The handler is attached after InitializeComponent so that the named labels it
            // touches already exist when the first property change arrives.
            PropertyChanged += HandleProperyChange;

            // The lambda reads NavigateToCowDetailCommand and Animal when it runs, not when it is
            // built. A tap therefore sends whatever animal is bound at that moment.
            TouchCommand = new Command(() =>
            {
                NavigateToCowDetailCommand.Execute(Animal);
            });
        }

        /// <summary>
        /// The handler routes changes by property name. Animal or ShowAnimalName only refreshes
        /// text and visibility. A field-type change also recomputes row visibility first. Changes
        /// to any other property, such as AlertType or Command, do nothing here.
        /// </summary>
        private void HandleProperyChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Animal) || e.PropertyName == nameof(ShowAnimalName))
            {
                ReloadData();
            }
            else if (e.PropertyName == nameof(FirstFieldType) || e.PropertyName == nameof(SecondFieldType) ||
                     e.PropertyName == nameof(ThirdFieldType) || e.PropertyName == nameof(FourthFieldType))
            {
                // ReconfigureView runs here as well because ReloadData returns early when Animal
                // is null. Without this call, rows would not hide or show for a type change while
                // no animal is set.
                ReconfigureView();
                ReloadData();
            }
        }

        private void ReconfigureView()
        {
            ConfigureRow(FirstRowLeft, FirstRowRight, FirstFieldType);
            ConfigureRow(SecondRowLeft, SecondRowRight, SecondFieldType);
            ConfigureRow(ThirdRowLeft, ThirdRowRight, ThirdFieldType);
            ConfigureRow(FourthRowLeft, FourthRowRight, FourthFieldType);
        }

        /// <summary>
        /// Visibility depends only on whether the slot is None. The left and right labels of a row
        /// are always toggled together, while their text is set separately in ReloadData.
        /// </summary>
        private static void ConfigureRow(VisualElement rowLeft, VisualElement rowRight, AnimalListFieldType fieldType)
        {
            if (fieldType == AnimalListFieldType.None)
            {
                rowLeft.IsVisible = false;
                rowRight.IsVisible = false;
            }
            else
            {
                rowLeft.IsVisible = true;
                rowRight.IsVisible = true;
            }
        }

        /// <summary>
        /// Only text is reset here. Row and name visibility keep their last state, so a hidden row
        /// stays hidden and a shown row shows as blank.
        /// </summary>
        private void Clear()
        {
            AnimalNr.Text = string.Empty;
            AnimalName.Text = string.Empty;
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

        /// <summary>
        /// ReloadData fills every label from Animal using the current field types. The helper
        /// methods it calls read Animal directly, and the null check here keeps them from running
        /// without an animal.
        /// </summary>
        private void ReloadData()
        {
            if (Animal == null)
            {
                Clear();
                return;
            }

            // A null AnimalNr shows a dash instead of an empty label. For example, 42 shows as
            // "42" and null shows as "—".
            AnimalNr.Text = Animal.AnimalNr?.ToString() ?? "—";
            AnimalName.Text = Animal.Name;
            AnimalName.IsVisible = ShowAnimalName;

            GroupName.Text = Animal.PhysicalGroupName;
            
            // Each row takes its caption from GetLeftText and its value from GetRightText for the
            // same field type, so the two switches must cover the same cases.
            FirstRowLeft.Text = GetLeftText(FirstFieldType);
            FirstRowRight.Text = GetRightText(FirstFieldType);
            
            SecondRowLeft.Text = GetLeftText(SecondFieldType);
            SecondRowRight.Text = GetRightText(SecondFieldType);
            
            ThirdRowLeft.Text = GetLeftText(ThirdFieldType);
            ThirdRowRight.Text = GetRightText(ThirdFieldType);
            
            FourthRowLeft.Text = GetLeftText(FourthFieldType);
            FourthRowRight.Text = GetRightText(FourthFieldType);

            // Visibility is recomputed after the text is set, so rows match the current field
            // types even when only Animal changed.
            ReconfigureView();
        }

        /// <summary>
        /// GetLeftText returns the caption for a slot. Most types map to a fixed translated string,
        /// but FertilityState shows the animal's own status description. Both DaysSince types share
        /// one caption. An enum value not listed here throws ArgumentOutOfRangeException, which
        /// would abort ReloadData.
        /// </summary>
        private string GetLeftText(AnimalListFieldType type)
        {
            switch (type)
            {
                case AnimalListFieldType.None:
                    return string.Empty;
                case AnimalListFieldType.FertilityState:
                    return Animal.FertilityStatus.GetDescription();
                case AnimalListFieldType.DaysInMilking:
                    return Translations.Translations.DaysInMilkingAbbreviation;
                case AnimalListFieldType.LactationNumber:
                    return Translations.Translations.Label_LactationNumber;
                case AnimalListFieldType.DaysBeforeCalving:
                    return Translations.Translations.DaysBeforeCalving;
                case AnimalListFieldType.Age:
                    return Translations.Translations.Age;
                case AnimalListFieldType.DaysSinceLastInseminationDate:
                    return Translations.Translations.DaysSinceLastBreeding;
                case AnimalListFieldType.DaysSinceLastPregnancy:
                    return Translations.Translations.DaysSinceLastBreeding;
                case AnimalListFieldType.NumberOfInseminations:
                    return Translations.Translations.Label_NumberOfInseminations;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// GetRightText returns the value for a slot. A nullable source that has no value yields an
        /// empty string rather than a placeholder. The DaysBefore and DaysSince cases check the
        /// underlying date before calling the animal's day-count method.
        /// </summary>
        private string GetRightText(AnimalListFieldType type)
        {
            switch (type)
            {
                case AnimalListFieldType.None:
                    return string.Empty;
                case AnimalListFieldType.FertilityState:
                    // The date is formatted as a two-digit day, an abbreviated month name and a
                    // four-digit year. Both the month name and the "/" separator follow the
                    // current culture.
                    return Animal.DateLastFertilityEvent?.ToString("dd/MMM/yyyy") ?? string.Empty;
                case AnimalListFieldType.DaysInMilking:
                    return Animal.DaysInMilkClientCalc?.ToString() ?? string.Empty;
                case AnimalListFieldType.LactationNumber:
                    return Animal.LactationNr?.ToString() ?? string.Empty;
                case AnimalListFieldType.DaysBeforeCalving:
                    // If ExpectedCalvingDate is set and DaysBeforeCalving() returns 12, the value
                    // becomes "12" followed by a space and the translated Days word. Without that
                    // date the value is empty.
                    return Animal.ExpectedCalvingDate.HasValue
                        ? $"{Animal.DaysBeforeCalving()} {Translations.Translations.Days}"
                        : string.Empty;
                case AnimalListFieldType.Age:
                    return Animal.Age;
                case AnimalListFieldType.NumberOfInseminations:
                    return Animal.NumberOfInseminations?.ToString() ?? string.Empty;
                case AnimalListFieldType.DaysSinceLastPregnancy:
                    // This case checks LastInseminationDate before calling
                    // DaysSinceLastPregnancy(), the same guard used by the case that follows.
                    return Animal.LastInseminationDate.HasValue ? Animal.DaysSinceLastPregnancy().ToString() : string.Empty;
                case AnimalListFieldType.DaysSinceLastInseminationDate:
                    return Animal.LastInseminationDate.HasValue
                        ? Animal.DaysSinceLastInseminationDate().ToString()
                        : string.Empty;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
