/*
 * Holds the current SecurityPageModel and raises OnSecurityChanged. It answers permission and
 * module checks against the Permissions and Modules enums, and IsLoadedTask exposes loading as an
 * awaitable task.
 */
using BradaRio.Models;
using BradaRio.Utilities;
using BradaRio.Enums;
using System;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    public interface IAuthorizationService
    {
        Task<bool> IsLoadedTask { get; }

        SecurityPageModel CurrentSecurity { get; }

        event EventHandler OnSecurityChanged;

        Task UpdateSecurity(SecurityPageModel securityModel);

        bool HasPermission(Permissions permission);

        bool HasModule(Modules module);
    }
}
