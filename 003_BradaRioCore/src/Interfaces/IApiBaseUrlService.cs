using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BradaRio.Core.Interfaces
{
    public interface IApiBaseUrlService
    {
        string CurrentBaseApiUrl { get; }
        string CurrentBaseWebsiteUrl { get; }
        string CurrentAADB2CclientId { get; }
        /// <summary>
        /// Each tuple pairs an alias with its API URL and AADB2C client id; SetBaseApiUrl chooses
        /// among these.
        /// </summary>
        IReadOnlyList<(string alias, string apiUrl, string aadB2CclientId)> AvailableApiUrls { get; }
        void SetBaseApiUrl(string url);

        /// <summary>
        /// Completes once the initial URL has been loaded; await it before reading the Current*
        /// properties.
        /// </summary>
        Task WaitForInitialized { get; }
        event EventHandler OnBaseApiUrlchanged;
        bool IgnoreSsl { get; }
        bool ADB2C_Dev { get; }
    }
}
