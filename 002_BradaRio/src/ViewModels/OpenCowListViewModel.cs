/*
 * Lists open cows whose days in milk fall inside a window read from the cow manager settings; it
 * builds on the generic animal list and supplies only the filter, title and icon.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;
using System.Reactive;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class OpenCowListViewModel : BaseGenericAnimalListViewModel
    {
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

        #endregion Bindable Properties


        /// <summary>
        /// Reads the window bounds from settings, defaulting to 40 and 200 days; with those
        /// defaults a cow at 40 or 200 days in milk is listed, while one at 39 or 201 is not.
        /// </summary>
        public static OpenCowListViewModel CreateInstance(ModuleCollectionCarouselViewModel parent)
        {
            double MinDil = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.OpenKoeienMinDil, defaultValue: 40d);
            double MaxDil = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.OpenKoeienMaxDil, defaultValue: 200d);
            return new OpenCowListViewModel(parent, openCowsMinDil: MinDil, openCowsMaxDil: MaxDil);
        }

        /// <summary>
        /// Open animals (IsOpen) whose days in milk lie within the window, both ends included.
        /// </summary>
        public OpenCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel, double openCowsMinDil, double openCowsMaxDil)
            : base(parentViewModel, model => model.IsOpen()
                                             && model.DaysInMilkClientCalc >= openCowsMinDil
                                             && model.DaysInMilkClientCalc <= openCowsMaxDil)
        {
            // Set in the constructor, replacing the empty string that the backing field starts
            // with.
            Title = Translations.Translations.OpenCows;
            Icon = "List.png";
        }
    }
}
