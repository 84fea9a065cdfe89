using System;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using BradaRio.ViewModels;
using ReactiveUI;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BradaRio.Activities
{
    /// <summary>
    /// Hosts the new commands screens: selecting the animals, then the send page on the back stack.
    /// </summary>
    [Activity]
    public class FindMyCowNewCommandsActivity : ViewModelAwareActivity<FindMyCowNewCommandsViewModel>
    {
        private IDisposable _errorSubscription;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_fragment_host);

            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = BradaRio.Translations.Translations.FindMyCow;

            ViewModel ??= new FindMyCowNewCommandsViewModel();

            // The view model reports failed server calls (reasons, sending) here.
            _errorSubscription = ViewModel.Error
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(message => Toast.MakeText(this, message, ToastLength.Long).Show());

            if (savedInstanceState == null)
            {
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.fragmentView, new FindMyCowNewCommandsSelectFragment { ViewModel = ViewModel })
                    .Commit();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _errorSubscription?.Dispose();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up goes back from the send page to the selection, and from there leaves.
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
