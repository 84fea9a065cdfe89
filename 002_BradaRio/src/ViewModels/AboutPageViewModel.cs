/*
 * Builds the state of an about page: title, icon, version text, the current company identifier,
 * and four flags that turn on when the security model's module list contains the matching enum
 * name. Everything is set once in the constructor. Flags are only ever set to true here, so
 * modules missing from the list leave them false. The Reactive attributes make each assignment
 * raise change notifications for bound views.
 */
using System.Reactive;

using Xamarin.Essentials;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Splat;

using BradaRio.ViewModels;
using BradaRio.Models;
using BradaRio.Utilities;
using BradaRio.Enums;
using BradaRio.Services;

namespace BradaRio.ViewModels
{
    public class AboutPageViewModel : ReactiveObject
    {
        #region -- Reactive properties --

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Icon { get; set; }

        [Reactive]
        public string VersionNo { get; set; }
        
        [Reactive]
        public string AccountNumber { get; set; }
        
        [Reactive]
        public bool IsFertilityEnabled { get; set; }
        [Reactive]
        public bool IsHealthEnabled { get; set; }
        [Reactive]
        public bool IsNutritionEnabled { get; set; }
        [Reactive]
        public bool IsFindMyCowEnabled { get; set; }

        #endregion

        #region -- Commands --

        public ReactiveCommand<Unit, Unit> OpenIcons8LinkCommand { get; private set; }

        #endregion

        public AboutPageViewModel(IAuthorizationService authorizationService)
        {
            Title = Translations.Translations.About;
            Icon = "Info.png";
            VersionNo = Translations.Translations.NotRecognized;
            AccountNumber = "";

            // Opens a fixed external page in the system browser. Nothing here catches errors from
            // OpenAsync, so failures surface through the command's ThrownExceptions.
            OpenIcons8LinkCommand = ReactiveCommand.CreateFromTask(async _ => 
                                                                   await Browser.OpenAsync("https://icons8.com/"));
            
            VersionNo = $"V{AppVersionUtil.AppVersion}";
            var authentication = Locator.Current.GetService<IAuthenticationService>();
            // The null-conditional chain yields null when no authentication service is registered
            // or no company is set, overwriting the earlier empty string.
            AccountNumber = authentication?.CurrentCompany?.Identifier;
            
            // Both authorizationService and its CurrentSecurity must be non-null. Otherwise
            // reading Modules throws and the view model is never built.
            SecurityPageModel securityPageModel = authorizationService.CurrentSecurity;
            // Matching uses the enum member name as text, so a list entry must read exactly like
            // "Vruchtbaarheid" or "FindMyCow" to enable its flag.
            if (securityPageModel.Modules.Contains(Modules.Vruchtbaarheid.ToString()))
                IsFertilityEnabled = true;
            if (securityPageModel.Modules.Contains(Modules.Gezondheid.ToString()))
                IsHealthEnabled = true;
            if (securityPageModel.Modules.Contains(Modules.Voeding.ToString()))
                IsNutritionEnabled = true;
            if (securityPageModel.Modules.Contains(Modules.FindMyCow.ToString()))
                IsFindMyCowEnabled = true;
        }
    }
}
