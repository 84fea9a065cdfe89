/*
 * Reports whether the app's own process has foreground importance. Every read asks Android afresh,
 * and any other importance level gives false.
 */
using Android.App;

namespace BradaRio.Services
{
    public class AndroidAppImportanceService : IAppImportanceService
	{
		public bool IsAppInForeground
		{
			get
			{
				ActivityManager.RunningAppProcessInfo
					myProcess = new ActivityManager.RunningAppProcessInfo();
				ActivityManager.GetMyMemoryState(myProcess);
				var isInForeground = myProcess.Importance == Importance.Foreground;
				return isInForeground;
			}
		}
	}
}
