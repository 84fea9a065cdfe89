/*
 * Polls attached USB serial devices once a second while ViewIsVisible is true, replaces Drivers
 * with the probe result and sets AnyLocatorFound. That flag enables the navigation command, which
 * returns the first driver. Dispose stops the polling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Timers;
using Android.Content;
using Android.Hardware.Usb;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using UsbSerial.Android;

namespace BradaRio.ViewModels
{
    public class FindMyCowViewModel : ReactiveObject, IDisposable
    {
        private readonly Context _context;

        private IDisposable _updateSubscription;

        public SourceList<IUsbSerialDriver> Drivers { get; } = new SourceList<IUsbSerialDriver>();

        [Reactive] public bool ViewIsVisible { get; set; }
        
        [Reactive] public bool AnyLocatorFound { get; set; }
        
        public ReactiveCommand<Unit, IUsbSerialDriver> NavigateToFmcLocatingPageCommand { get; set; }

        public FindMyCowViewModel()
        {
            _context = Locator.Current.GetService<Context>();

            // CombineLatest pairs each tick with the latest visibility, and Where drops ticks
            // while the view is hidden.
            _updateSubscription = Observable.Interval(TimeSpan.FromSeconds(1), RxApp.MainThreadScheduler)
                .CombineLatest(this.WhenAnyValue(model => model.ViewIsVisible), Tuple.Create)
                .Where(tuple => tuple.Item2)
                .Subscribe(l => { UpdateDrivers(); });

            // The first tick comes only after one second, so this probe fills the list at once.
            UpdateDrivers();
            
            // The command is enabled only while AnyLocatorFound is true, and UpdateDrivers sets
            // that flag from the same list that First reads.
            NavigateToFmcLocatingPageCommand =
                ReactiveCommand.Create(() => Drivers.Items.First(), this.WhenAnyValue(vm => vm.AnyLocatorFound));
        }

        public void Dispose()
        {
            if (_updateSubscription != null)
            {
                _updateSubscription.Dispose();
                // Setting the field to null makes a second Dispose call do nothing.
                _updateSubscription = null;
            }
        }

        private void UpdateDrivers()
        {
            var usbManager = (UsbManager)_context.GetSystemService(Context.UsbService);
            var drivers = UsbSerialProber.GetDefaultProber().FindAllDrivers(usbManager);

            // Edit applies the clear and the refill as one batch, so observers never see the empty
            // list in between.
            Drivers.Edit(innerList =>
            {
                innerList.Clear();
                innerList.AddRange(drivers);
            });

            AnyLocatorFound = Drivers.Count > 0;
        }
    }
}
