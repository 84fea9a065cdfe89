using Android.Content;
using BradaRio.Activities;
using BradaRio.Droid;
using BradaRio.Services;

namespace BradaRio
{
    /// <summary>
    /// Factory which can be used to navigate to natige-forms / Fragments
    /// Sometimes it is not possible or way harder to navigate with pure Xamarin-forms
    /// </summary>
    class AndroidNativeNavigation : INativeNavigation
    {
        Context _context;
        public AndroidNativeNavigation(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Navigate to the Find My Cow - Search-page
        /// </summary>
        public void OpenFindMyCow()
        {
            var intent = new Intent(_context, typeof(FindMyCowLocateActivity));
            // ReorderToFront brings an existing instance of the activity forward instead of
            // stacking a new copy.
            intent.SetFlags(ActivityFlags.ReorderToFront);
            _context.StartActivity(intent);
        }

        /// <summary>
        /// Opens the MainActivity.
        /// Method could be used when calling from a Barcode (Example OpenFindMyCow/OpenSearchNearestCows)
        /// It is the MainActivity which configures other dependencies (Splat)
        /// so it will not work if we directly navigate to Find My Cow for example.
        /// </summary>
        public void OpenMain()
        {
            // Started from a non-activity context, Android may also require the NewTask flag for
            // this to succeed.
            var intent = new Intent(_context, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ReorderToFront);
            _context.StartActivity(intent);
        }
    }
}
