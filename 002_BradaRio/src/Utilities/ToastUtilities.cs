/*
 * Extension methods on IUserDialogs that show translated toasts: a five-second no-internet
 * warning, a five-second free-text warning, and a one-second green success message.
 */
using System;
using System.Drawing;
using System.Text;
using Acr.UserDialogs;
using BradaRio.Core;
using BradaRio.Translations;

namespace BradaRio.Utilities
{
	public static class ToastUtilities
	{
		public static void ShowNoInternetWarning(this IUserDialogs dlgs)
		{
			var message = new StringBuilder(Translations.Translations.Warning).Append(": ").Append(Translations.Translations.Message_CouldNotLoadNewData).Append(" ").Append(Translations.Translations.Message_PleaseCheckYourInternetConnection);
			dlgs.Toast(new ToastConfig(message.ToString()) { Duration = TimeSpan.FromSeconds(5) });
		}

		public static void ShowWarning(this IUserDialogs dlgs, string warning)
		{
			dlgs.Toast(new ToastConfig(warning) { Duration = TimeSpan.FromSeconds(5) });
		}

		public static void ShowSucceeded(this IUserDialogs dlgs, string message = null)
		{
			// A null message still shows the label followed by ": ". The inner FromArgb reads the
			// color constant and the outer one forces full opacity.
			dlgs.Toast(new ToastConfig($"{Translations.Translations.Succeeded}: {message}")
			{
				Duration = TimeSpan.FromSeconds(1),
				BackgroundColor = Color.FromArgb(255, Color.FromArgb(Constants.ColorBradarioGreenHex)),
				MessageTextColor = Color.Black,
			});
		}
	}
}
