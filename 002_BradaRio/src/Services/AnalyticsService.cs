/*
 * Starts App Center with analytics and crash reporting when an AppCenter configuration section
 * exists. Sends events enriched with the CPU mark and the current user and company.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Configuration;
using Splat;

namespace BradaRio.Services
{
	public class AnalyticsService : IAnalyticsService, IEnableLogger
	{
		readonly CpuMarkService _cpuMarkService;
		private readonly IAuthenticationService _authenticationService;

		public AnalyticsService(IAuthenticationService authenticationService,
								CpuMarkService cpuMarkService,
								IConfiguration configuration)
		{
			_cpuMarkService = cpuMarkService;
			// Without this section App Center is never started, and the constructor only logs a
			// warning.
			var appcenter = configuration.GetSection("AppCenter");
			if (appcenter.Exists())
			{
				var appSecret = appcenter["AppSecret"];
				AppCenter.Start(appSecret, typeof(Analytics), typeof(Crashes));
				AppCenter.SetUserId(authenticationService.CurrentUsername);
			}
			else
			{
				this.Log().Warn("No appcenter configuration present");
			}

			_authenticationService = authenticationService;
		}

		public async void Track(string name, params (string key, string value)[] fields)
		{
			// Waits for IsLoadedTask so that CpuMark is read only after that task completes.
			await _cpuMarkService.IsLoadedTask.ConfigureAwait(false);

			var dict = new Dictionary<string, string>();
			foreach (var f in fields)
			{
				dict[f.key] = f.value;
			}

			// These keys are added after the caller's fields, so caller-supplied CpuMark, Username
			// or Company values are overwritten. Among duplicate caller keys, the last one wins.
			dict["CpuMark"] = $"{_cpuMarkService.CpuMark}";

			if (!String.IsNullOrEmpty(_authenticationService.CurrentUsername))
			{
				dict["Username"] = _authenticationService.CurrentUsername ?? "";
			}

			if (!String.IsNullOrEmpty(_authenticationService.CurrentCompany?.Identifier))
			{
				dict["Company"] = _authenticationService.CurrentCompany?.Identifier ?? "";
			}

			Analytics.TrackEvent(name, dict);
		}

		/// <summary>
		/// The constructor sets the user id only once, so this must be called after the signed-in
		/// user changes.
		/// </summary>
		public void SetUserId()
		{
			AppCenter.SetUserId(_authenticationService.CurrentUsername);
		}
	}
}
