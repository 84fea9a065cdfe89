/*
 * Shows whether a locator device is attached and, when the navigation command runs, asks Android
 * for USB permission on that device. The answer arrives as a broadcast on a private action handled
 * by an inner receiver. If permission is granted with a device, it opens FindMyCowLocateActivity
 * carrying the device and closes this screen; if refused, it shows a toast. Subscriptions live in
 * one CompositeDisposable created in OnCreate and disposed in OnDestroy, which also unregisters
 * the receiver. OnResume and OnPause tell the view model whether the screen is visible.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Usb;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using BradaRio.ViewModels;
using ReactiveUI;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BradaRio.Activities
{
    [Activity(Label = "FindMyCowActivity")]
    public class FindMyCowActivity : ViewModelAwareActivity<FindMyCowViewModel>
    {
        /// <summary>
        /// Custom broadcast action shared by the pending intent, the intent filter and the
        /// receiver's check; all three must match.
        /// </summary>
        private const string ActionUsbPermission = "nl.evvazo.bradario.USB_PERMISSION";

        private CompositeDisposable? _compositeDisposable;
        private UsbPermissionBroadcastRecevier? _usbReceiver;
        private Toolbar Toolbar { get; set; }
        private ImageView Image { get; set; }
        private Button Button { get; set; }
        
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.FindMyCowStart);
            
            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            Image = FindViewById<ImageView>(Resource.Id.imageview_find_my_cow_connect);
            Button = FindViewById<Button>(Resource.Id.button_find_my_cow);
            // Initial text only; the AnyLocatorFound subscription below replaces it as soon as it
            // receives the current value.
            Button.Text = BradaRio.Translations.Translations.Continue;
                       
            SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Must be assigned before the bindings below, which read ViewModel and its command
            // directly.
            ViewModel = new FindMyCowViewModel();
            
            
            // Parent lets the receiver finish this activity after handing the device on.
            _usbReceiver = new UsbPermissionBroadcastRecevier(){Parent = this};
            // SetPackage limits the broadcast to this app. The pending intent is mutable so
            // UsbManager can add the device and the grant result to it.
            var permissionIntent = PendingIntent.GetBroadcast(this, 0, new Intent(ActionUsbPermission).SetPackage(PackageName), PendingIntentFlags.Mutable);
            var filter = new IntentFilter(ActionUsbPermission);
            // NotExported keeps other apps from delivering this action; the receiver is
            // unregistered again in OnDestroy.
            RegisterReceiver(_usbReceiver, filter, ReceiverFlags.NotExported);
            
            _compositeDisposable = new CompositeDisposable
            {
                this.WhenAnyValue(x => x.ViewModel.AnyLocatorFound)
                    .Subscribe(found =>
                    {
                        if (found)
                        {
                            Image.SetImageResource(Resource.Drawable.FmcCircleTick);
                            Button.Text = BradaRio.Translations.Translations.Continue;
                        }
                        else
                        {
                            Image.SetImageResource(Resource.Drawable.FmcCircleCross);
                            Button.Text = BradaRio.Translations.Translations.ConnectLocator;
                        }
                    }),
                
                this.BindCommand(ViewModel, vm => vm.NavigateToFmcLocatingPageCommand, v => v.Button),

                ViewModel.NavigateToFmcLocatingPageCommand.Subscribe(driver =>
                {
                    var usbManager = (UsbManager)GetSystemService(UsbService);
     
                    usbManager.RequestPermission(driver.GetDevice(), permissionIntent);
                })

            };       
        }
        
        /// <summary>
        /// Unregisters the receiver and disposes all subscriptions; nulling the field makes a later
        /// dispose through it a no-op.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterReceiver(_usbReceiver);
            _compositeDisposable?.Dispose();
            _compositeDisposable = null;
        }
        
        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.ViewIsVisible = true;
        }
        
        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.ViewIsVisible = false;
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar's up arrow closes this screen instead of navigating to a parent.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Handles only the USB permission action; Parent must be set before a broadcast arrives.
        /// </summary>
        [BroadcastReceiver(Exported = false)]
        private class UsbPermissionBroadcastRecevier : BroadcastReceiver
        {
            public FindMyCowActivity Parent { get; set; }

            public override void OnReceive(Context context, Intent intent)
            {
                if (intent.Action == ActionUsbPermission)
                {
                    // Serializes handling of results on this receiver instance.
                    lock (this)
                    {
                        var device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);
                        // A missing grant extra counts as refused. If permission is granted but
                        // the intent carries no device, nothing happens.
                        if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                        {
                            if (device != null)
                            {
                                var extras = new Bundle();
                                extras.PutParcelable(UsbManager.ExtraDevice, device);
                                
                                var fmcIntent= new Intent(context, typeof(FindMyCowLocateActivity));
                                fmcIntent.PutExtras(extras);
                                context.StartActivity(fmcIntent);
                                // Finishing removes this screen from the back stack, so going back
                                // from the locate screen skips it.
                                Parent.Finish();
                            }
                        }
                        else
                        {
                             Toast.MakeText(context, BradaRio.Translations.Translations.FindMyCowRequiresUsbPermission, ToastLength.Short).Show();
                        }
                    }
                }
            }
        }
        
    }
}
