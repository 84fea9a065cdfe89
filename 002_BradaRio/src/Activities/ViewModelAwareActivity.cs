/*
 * Base activity that keeps its reactive view model across activity recreation by storing it in an
 * AndroidX ViewModel holder scoped to the activity. SyncViewModel runs after the base OnCreate,
 * where it restores a null ViewModel from the holder, and again when state is saved, where it
 * stores the current one. A ViewModel already set by OnCreate is written to the holder, not
 * replaced.
 */
using Android.OS;
using AndroidX.Lifecycle;
using AndroidX.ViewPager.Widget;
using ReactiveUI.AndroidX;

namespace BradaRio.Activities
{
    public class ViewModelAwareActivity<TViewModel> : ReactiveAppCompatActivity<TViewModel>
        where TViewModel : class
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SyncViewModel();
        }

        protected override void OnSaveInstanceState(Bundle outState)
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
            }
            else if(ViewModel != null)
            {
                holder.ViewModel = ViewModel;
            }
        }
    }
}
