/*
 * Holds app-wide demo mode state: a persisted DemoMode flag cached in memory, an event that fires
 * when it changes, and fixed demo credentials and company.
 */
using System;
using Akavache;
using BradaRio.Models;
using Splat;


using Newtonsoft.Json;


namespace BradaRio.Demo
{
    public class DemoState
    {
        private static bool? _demoMode;
        public static bool DemoMode {
            get
            {
                // The stored setting is read only on the first access and defaults to false; later
                // reads use the cached value.
                if (_demoMode == null)
                {
                    _demoMode = _settingsService.GetSetting("DemoMode", false);
                }

                return _demoMode.Value;
            } 
            set
            {
                // A null cache compares unequal, so the first set always persists and notifies.
                if(_demoMode != value)
                {
                    _demoMode = value;
                    _settingsService.SetSetting("DemoMode", _demoMode.Value);
                    // Handlers run after the new value is stored, so they read the new DemoMode.
                    OnDemoModeChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        public static event EventHandler OnDemoModeChanged;

        public static string Username = "demo_user";
        public static string Token = "demo_token";
        public static CompanyModel Company = new CompanyModel { PanId = "Demo", Name = "Demo" };
        /// <summary>
        /// Resolved once from the Splat locator; both DemoMode accessors depend on it.
        /// </summary>
        private static readonly BradaRio.Services.SettingsService _settingsService = Locator.Current.GetService<BradaRio.Services.SettingsService>();
    }
}
