/*
 * Fragment version of the same view model retention: the holder comes from a ViewModelProvider
 * scoped to this fragment. On creation, a null ViewModel is restored from the holder, and a
 * non-null one is stored into it. Saving state stores the current ViewModel again. When both are
 * null, nothing changes.
 */
using Android.OS;
using AndroidX.Lifecycle;
using ReactiveUI.AndroidX;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BradaRio.Activities
{
    public class ViewModelAwareFragment<TViewModel> : ReactiveFragment<TViewModel>
        where TViewModel: class
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SyncViewModel();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            SyncViewModel();
        }

        protected void SyncViewModel()
        {
            var holder = (ViewModelHolder)new ViewModelProvider(this).Get(Java.Lang.Class.FromType(typeof(ViewModelHolder)));
            if(ViewModel == null && holder.ViewModel != null)
            {
                ViewModel = (TViewModel)holder.ViewModel;
            } else if(ViewModel != null)
            {
                holder.ViewModel = ViewModel;
            }
        }
    }
}
