/*
 * Holds the current user's security profile, saves it in the user-account blob cache under one
 * key, and answers permission and module checks against it. The constructor starts a background
 * load that waits for the authentication service and then restores the cached profile.
 * UpdateSecurity replaces the profile, stores it and raises OnSecurityChanged. IsLoadedTask
 * completes the first time either path sets a result.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using BradaRio.Enums;
using BradaRio.Models;

namespace BradaRio.Services
{
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Completed through TrySetResult only, so the first caller wins and later calls from the
        /// load or the update do nothing.
        /// </summary>
        private readonly TaskCompletionSource<bool> _isLoadedTcs = new TaskCompletionSource<bool>();
        public Task<bool> IsLoadedTask => _isLoadedTcs.Task;

        public SecurityPageModel CurrentSecurity { get; private set; }

        public event EventHandler OnSecurityChanged;

        public AuthorizationService(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
            Initialize();
        }

        public async Task UpdateSecurity(SecurityPageModel securityModel)
        {
            // The profile is saved before the in-memory value changes, so a failed insert leaves
            // CurrentSecurity and listeners untouched.
            await BlobCache.UserAccount.InsertObject("CurrentUserSecurity", securityModel);

            CurrentSecurity = securityModel;
            _isLoadedTcs.TrySetResult(true);

            OnSecurityChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool HasPermission(Permissions permission)
        {
            // Compares the enum member's name as text against the stored strings; a null profile
            // gives false.
            return CurrentSecurity?.Permissions.Contains(permission.ToString()) ?? false;
        }

        public bool HasModule(Modules module)
        {
            return CurrentSecurity?.Modules.Contains(module.ToString()) ?? false;
        }

        private void Initialize()
        {
            Task.Run(async () =>
            {
                await _authenticationService.IsLoadedTask.ConfigureAwait(false);

                // With no company the task completes here, but the cached read below still runs.
                if (_authenticationService.CurrentCompany == null)
                {
                    _isLoadedTcs.TrySetResult(true);
                }

                try
                {
                    // If the key is absent, the KeyNotFoundException is swallowed and IsLoadedTask
                    // stays pending until UpdateSecurity runs, unless it was completed above.
                    var security = await BlobCache.UserAccount.GetObject<SecurityPageModel>("CurrentUserSecurity");

                    CurrentSecurity = security;
                    _isLoadedTcs.TrySetResult(true);
                }
                catch (KeyNotFoundException) { }
            });
        }
    }
}
