/*
 * Gives a short signal: Beep plays the PropBeep tone on the notification stream at volume 100 and
 * vibrates for 100 ms.
 */
using Android.Content;
using Android.Media;
using Android.OS;

namespace BradaRio.Services
{
	class FmcBeepService : IFmcBeepService
	{
		ToneGenerator _tg;
		Vibrator _vibrator;

		public FmcBeepService(Context context)
		{
			_tg = new ToneGenerator(Stream.Notification, 100);
			_vibrator = Vibrator.FromContext(context);
		}

		public void Beep()
		{
			_tg.StartTone(Tone.PropBeep);
			_vibrator.Vibrate(100);
		}
    }
}
