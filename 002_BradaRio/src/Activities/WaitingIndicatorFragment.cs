/*
 * Fragment that only shows the waiting_indicator layout. It is inflated without attaching, because
 * the fragment manager adds the returned view itself.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;

namespace BradaRio.Activities
{
    public class WaitingIndicatorFragment : AndroidX.Fragment.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.waiting_indicator, container, false);
        }
    }
}
