using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Linq;
using Xamarin.Forms;
using BradaRio.Enums;
using BradaRio.Translations;
using BradaRio.Views;
using System.Reactive;
using BradaRio.Utilities;

namespace BradaRio.ViewModels
{
    public class OpenYoungCowListViewModel : BaseAnimalListViewModel
    {
        /// <summary>
        /// The minimum age setting is in months, 14 by default. Subtracting it from today gives a
        /// cutoff birth date, so only young stock born before it are listed; for example 14 months
        /// before 1 March gives 1 January of the year before.
        /// </summary>
        public static OpenYoungCowListViewModel CreateInstance(ModuleCollectionCarouselViewModel parent)
        {
            // minLeeftijd is in maanden, default 14.
            // we willen de leeftijd (dob, currentdate) in maanden berekenen, 
            // en kijken of dat groter dan 14 is
            // door CurrentDate te verminderen met minLeeftijd is voldoende (in plaats van
            // alle maanden toe te voegen, waarbij CurrentDate ook gewijzigd wordt).
            var minLeeftijd = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.OpenJongveeMinLeeftijd, defaultValue: 14d);
            // The setting is a double, so the cast drops any fraction: 14.9 becomes 14 months.
            DateTime minDatum = DateTime.UtcNow.AddMonths(-((int)minLeeftijd));
            return new OpenYoungCowListViewModel(parent, minDatum);
        }

        /// <summary>
        /// Open young stock (IsYoung, IsOpen) born before the cutoff date.
        /// </summary>
        public OpenYoungCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel, DateTime minDatum)
            : base(parentViewModel, model => model.IsYoung && model.IsOpen() && model.DateOfBirth < minDatum)
        {
            Title = Translations.Translations.OpenYoungStock;
            Icon = "List.png";
        }

        #region Bindable Properties

        #region MyTitle

        private string _Title = string.Empty;
        [Reactive]
        public override string Title
        {
            get { return _Title; }
            set { this.RaiseAndSetIfChanged(ref _Title, value); }
        }

        #endregion

        #region MyIcon

        private string _Icon = string.Empty;
        [Reactive]
        public override string Icon
        {
            get { return _Icon; }
            set { this.RaiseAndSetIfChanged(ref _Icon, value); }
        }

        #endregion

        #region FirstField

        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.FertilityState;

        #endregion

        #region SecondField

        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.Age;

        #endregion


        #region ThirdField
        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.NumberOfInseminations;

        #endregion


        #region FourthField
        public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.DaysSinceLastInseminationDate;

        #endregion


        #region Alert

        public override AlertType AlertType { get; protected set; } = AlertType.Any;

        #endregion

        #endregion Bindable Properties

    }
}
